/*
 * Models a response whose result holds a state string, a type code, a cash sum and lists of
 * receipts and non-fiscal text lines, along with integer constants that classify operations, item
 * types and payment types. Receipts carry goods and payments that use these codes.
 */
using System;
using System.Collections.Generic;

namespace Libs
{
    /// <summary>
    /// Codes are scoped by group, so values repeat: TYPE_OPERATION_CASH, TYPE_OPERATION_CASH_SALE
    /// and TYPE_OPERATION_BOX_OPEN are all 1, and a value means nothing without knowing its group.
    /// </summary>
    class Constants
    {
        public const int TYPE_OPERATION_CASH = 1;
        public const int TYPE_OPERATION_CASH_SALE = 1;
        public const int TYPE_OPERATION_CASH_BUY = 2;

        public const int TYPE_OPERATION_BOX = 2;
        public const int TYPE_OPERATION_BOX_OPEN = 1;
        public const int TYPE_OPERATION_BOX_CLOSE = 2;
        public const int TYPE_OPERATION_BOX_VNES = 3;
        public const int TYPE_OPERATION_BOX_IZ = 4;

        public const int TYPE_OPERATION_TEST_PRINT = 3;


        public const int ITEM_TYPE_PART = 1;
        public const int ITEM_TYPE_SERVICE = 2;
        public const int ITEM_TYPE_JOB = 3;


        public const int PAYMENT_TYPE_NAL = 1;
        public const int PAYMENT_TYPE_BEZN = 2;
        public const int PAYMENT_TYPE_CARD = 3;
    }



    class Result
    {
        public result result { get; set; }

        /// <summary>
        /// Success requires an exact, case-sensitive match of state with OK. A null state returns
        /// false, while a null result throws NullReferenceException.
        /// </summary>
        public bool IsSuccess()
        {
            if (this.result.state == "OK")
                return true;
            else
                return false;
        }
    }

    class result
    {
        public String state { get; set; }
        public int type { get; set; }
        public float cashSum { get; set; }
        public List<receipt> receipts { get; set; }
        public List<noFiscalItem> noFiscalItems { get; set; }
    }


    class noFiscalItem
    {
        public string text { get; set; } 
        public string alignment { get; set; }
         
    }

    class receipt
    {
        public int receipt_id { get; set; }
        public int not_should_print_check { get; set; }
        public int operation_type { get; set; }
        public string email { get; set; }

        public float discount { get; set; }
        public string user_name { get; set; }
        /// <summary>
        /// settlement_type starts at 0, which matches none of the constants above, and payments and
        /// goods start null.
        /// </summary>
        public int settlement_type { get; set; } = 0;
        public List<payment> payments { get; set; } = null;
        public List<good> goods { get; set; } = null;
    }

    class payment
    {
        public float payment_sum { get; set; }
        public int payment_method { get; set; }
        public string payment_type { get; set; }
    }
    class good
    {
        public string good_name { get; set; }
        public string good_unit { get; set; }
        public float good_price { get; set; }
        public float good_count { get; set; }
        public float good_sum { get; set; }
        public string good_type { get; set; }
        public float good_discount { get; set; }
    }


    class receiptBusy
    {
        public int ID { get; set; }
    }


}
