using System.Collections.Generic;

namespace SSDal
{
    // Billdesk "create order" request (names as Billdesk reads them).
    public class BDOrderRequestDetails
    {
        public string orderid { get; set; }
        public string mercid { get; set; }
        public string order_date { get; set; }
        public string currency { get; set; }
        public string amount { get; set; }
        public string ru { get; set; }
        public string itemcode { get; set; }
        public AdditionalInfo additional_info { get; set; }
        public Device device { get; set; }
    }

    public class AdditionalInfo
    {
        public string additional_info1 { get; set; }
    }

    public class Device
    {
        public string init_channel { get; set; }
        public string ip { get; set; }
        public string user_agent { get; set; }
        public string accept_header { get; set; }
        public string browser_javascript_enabled { get; set; }
        public string browser_language { get; set; }
    }

    /// <summary>A web order (GenerateOrder): the member, where it is picked up (POS &gt; 0: at the store's counter)
    /// or delivered (ShipID), the gateway, the wallet amount to use and the lines.</summary>
    public class WebOrderIn
    {
        public string FBONo { get; set; }
        public int StoreId { get; set; }
        public int ShipID { get; set; }
        public int POS { get; set; }
        public string PGType { get; set; }
        public decimal WalAmt { get; set; }
        public string OTP { get; set; }
        public List<WebOrderLine> Items { get; set; } = new List<WebOrderLine>();
    }

    public class WebOrderLine
    {
        public int ProductId { get; set; }
        public int Qty { get; set; }
    }

    /// <summary>What the member pages send: the member, the banner page, the invoice, and the contact details to change.</summary>
    public class FBODetailsIn
    {
        public string FBONo { get; set; }
        public string Page { get; set; }
        public string InvNo { get; set; }
        public string Email { get; set; }
        public string Mobile2 { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Pincode { get; set; }
    }
}
