/*
 * Describes incoming requests: receipts with typed items and payments, cash drawer operations with
 * a sum, and non-fiscal text documents. Its Constants repeat, value for value, the codes in the
 * Libs namespace's Constants.
 */
using System.Collections.Generic;

namespace Request
{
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

    class payment
    {
        public int type { get; set; }
        public float sum { get; set; } = 0.0f;
    }
    /// <summary>
    /// type defaults to ITEM_TYPE_PART, so an item whose type is never set counts as a part, while
    /// count, price, discount_sum and amount default to zero.
    /// </summary>
    class item
    {
        public string name { get; set; }
        public float count { get; set; }
        public int type { get; set; } = Constants.ITEM_TYPE_PART;
        public float price { get; set; }
        public string unit_abbr { get; set; }
        public float discount_sum { get; set; }
        public float amount { get; set; }
    }
    /// <summary>
    /// payments and items start null, not as empty lists.
    /// </summary>
    class RequestCheck
    {
        public string user_name { get; set; }
        public int type { get; set; }
        public List<payment> payments { get; set; }
        public List<item> items { get; set; }
    }

    class RequestCashboxOperations
    {
        public int type { get; set; }
        public float sum { get; set; }
    }

    class itemDoc
    {
        public string text { get; set; }
        public string alignment { get; set; }
    }
    /// <summary>
    /// items starts null, and each entry pairs text with an alignment string.
    /// </summary>
    class NonFiscalDocument
    {
        public List<itemDoc> items { get; set; }

    }
}
