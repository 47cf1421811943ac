/*
 * Defines the string codes and data shapes for register tasks: receipts with items, taxes,
 * payments, operator and client contact, shift open and close, X reports, non-fiscal text
 * documents, and the result records read back. Property names are lower-case to match the string
 * codes. Several defaults equal a constant here, so an object left unset already describes a sale
 * of commodity positions.
 */
using System;
using System.Collections.Generic;

namespace LibKkm
{
    class Constants
    {
        public const string TYPE_SALE = "sell";
        public const string TYPE_BUY = "buy";
        public const string TYPE_RET_SALE = "sellReturn";
        public const string TYPE_RET_BUY = "buyReturn";

        public const string PAYMENT_TYPE_CASH = "cash";
        public const string PAYMENT_TYPE_BEZN = "electronically";
        public const string PAYMENT_TYPE_PREPAID = "prepaid";

        public const string PAYMENT_OBJECT_COMMOD = "commodity";
        public const string PAYMENT_OBJECT_JOB = "job";
        public const string PAYMENT_OBJECT_SERVICE = "service";

        public const string OBJECT_TYPE = "position";


        public const string TYPE_OPEN = "openShift";
        public const string TYPE_CLOSE = "closeShift";

        public const string TYPE_VNES = "cashIn";
        public const string TYPE_IZ = "cashOut";

        public const string TYPE_X_REPORT = "reportX";
        public const string TYPE_NON_FISCAL = "nonFiscal";

    }

    /// <summary>
    /// Defaults to type none with a zero sum, so a freshly created tax carries no tax amount.
    /// </summary>
    class tax 
    {
        public string type { get; set; } = "none";
        public float sum { get; set; } = 0.0f;
    }

    /// <summary>
    /// type defaults to OBJECT_TYPE and paymentObject to PAYMENT_OBJECT_COMMOD, while tax stays
    /// null unless set.
    /// </summary>
    class item
    {
        public string name { get; set; }
        public string type { get; set; } = "position";
        public float price { get; set; } = 0.0f;
        public float quantity { get; set; } = 0.0f;
        public float amount { get; set; } = 0.0f;
        public string measurementUnit { get; set; }
        public string paymentObject { get; set; } = "commodity";
        public float infoDiscountAmount { get; set; }
        public tax tax { get; set; }
    }

    class payment
    {
        public string type { get; set; }
        public float sum { get; set; }
    }

    class Operator
    {
        public string name { get; set; }
        public string vatin { get; set; }
    }

    /// <summary>
    /// type defaults to TYPE_SALE, and items, payments, operator and clientInfo start null, not
    /// empty.
    /// </summary>
    class FiscalCheck
    {
        public string type { get; set; } = "sell";
        public bool electronically { get; set; } = false;
        public List<item> items { get; set; }
        public List<payment> payments { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword operator serve as the property name.
        /// </summary>
        public Operator @operator { get; set; }
        public ClientInfo clientInfo { get; set; }
    }
    class OpenCloseShift
    {
        public string type { get; set; }
        public float cashSum { get; set; }
    }

    class XReport
    {
        public string type { get; set; }
    }


    class itemDoc
    {
        public string type { get; set; } = "text";
        public string text { get; set; }
        public string alignment { get; set; } = "center";
    }

    /// <summary>
    /// type defaults to TYPE_NON_FISCAL, and items starts null.
    /// </summary>
    class NonFiscalDocument
    {
        public string type { get; set; } = "nonFiscal";
        public List<itemDoc> items { get; set; }
    }


    /// <summary>
    /// Number fields are float, which holds whole numbers exactly only up to 16,777,216; beyond
    /// that, a value such as 16,777,217 is rounded when stored.
    /// </summary>
    class ResultCheck
    {
        public float total { get; set; }
        public float fiscalDocumentNumber { get; set; }
        public String fiscalDocumentSign { get; set; }
        public String fiscalDocumentDateTime { get; set; }
        public float fiscalReceiptNumber { get; set; }
        public float shiftNumber { get; set; }
        public String fnNumber { get; set; }
        public String registrationNumber { get; set; }
        public String fnsUrl { get; set; }
        public float cashSum { get; set; }
    }

    class ResultCashInOut
    {
        public float cashSum { get; set; }
    }

    class ClientInfo
    {
        public string emailOrPhone { get; set; }
    }


}
