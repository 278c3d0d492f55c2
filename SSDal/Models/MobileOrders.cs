/*
 * Shapes for placing an app order and for wallet payments, refunds and settings.
 * MobGenerateOrderIn nests one MobShipDetails and a list of MobOrderItem. Unlike the reply
 * wrappers elsewhere, those two have no initializer, so they are null when the request omits them.
 * Amounts use several types: PGAmt and BalPmtAmt are strings, WalAmt and RefundAmount are decimal,
 * and the FBOPaymentList amounts are double.
 */
using System.Collections.Generic;

namespace SSDal
{
    // DTOs of the app's orders and of the wallet (CommonController.MobileOrders and .Wallet).

    public class MobGenerateOrderIn
    {
        public string FBONo { get; set; }
        /// <summary>
        /// CustID is an int, so an omitted customer id arrives as 0.
        /// </summary>
        public int CustID { get; set; }
        /// <summary>"2" Paytm, "3" Billdesk; empty: the member's gateway.</summary>
        public string PGType { get; set; }
        public string PaytmType { get; set; }
        /// <summary>
        /// PGAmt is a string while WalAmt below is decimal, so comparing or adding the two needs
        /// PGAmt parsed first.
        /// </summary>
        public string PGAmt { get; set; }
        /// <summary>Store (RDO) whose stock is used; 0: the member's store.</summary>
        public int StoreId { get; set; }
        /// <summary>Above 0: picked up at the store's counter; 0: home delivery.</summary>
        public int POS { get; set; }
        /// <summary>Amount paid from the wallet; needs the OTP from GenerateWalletOTP.</summary>
        public decimal WalAmt { get; set; }
        public string WalletOTP { get; set; }
        public MobShipDetails ShipDetails { get; set; }
        public List<MobOrderItem> Products { get; set; }
    }

    public class MobShipDetails
    {
        public int ShipID { get; set; }
        public string MobileNo { get; set; }
    }

    public class MobOrderItem
    {
        public int ProductId { get; set; }
        /// <summary>
        /// ProductId and Qty are ints, and a missing one reads as 0.
        /// </summary>
        public int Qty { get; set; }
    }

    public class MobGenerateOrderop
    {
        public string Status { get; set; }
        public string Msg { get; set; }
        public string BillID { get; set; }
        public string OrderNo { get; set; }
        /// <summary>
        /// BalPmtAmt is text here but decimal in MobchecksumIn, so it must be parsed before it is
        /// passed on.
        /// </summary>
        public string BalPmtAmt { get; set; }
        public string OrderDate { get; set; }
        public string MopType { get; set; }
        public string CustID { get; set; }
        public string BDOrderNo { get; set; }
        public string PostMsg { get; set; }
    }

    public class FBOPaymentList
    {
        public string DepositedBy { get; set; }
        public string DepositedByName { get; set; }
        /// <summary>
        /// TotalAmount and each distributor Amount are double, where 0.1 + 0.2 gives
        /// 0.30000000000000004. Round or use a tolerance before matching totals.
        /// </summary>
        public double TotalAmount { get; set; }
        public string MobileNo { get; set; }
        /// <summary>
        /// PGType is an int here but a string in MobGenerateOrderIn, so the same gateway code
        /// appears as 2 in one shape and "2" in the other.
        /// </summary>
        public int PGType { get; set; }
        public string DepositedDate { get; set; }
        public string ReceiptDate { get; set; }
        /// <summary>
        /// Distributors has no initializer and stays null until assigned.
        /// </summary>
        public List<FBOWalletDistributors> Distributors { get; set; }
    }

    public class FBOWalletDistributors
    {
        public string DFBOId { get; set; }
        public string DName { get; set; }
        public double Amount { get; set; }
        public string MobileNo { get; set; }
    }

    public class ResponseWallet
    {
        public string OrderId { get; set; }
        public string BDOrderId { get; set; }
        public string TxnToken { get; set; }
    }

    public class FBOWalletRefunds
    {
        public string FBONumber { get; set; }
        public string FBOName { get; set; }
        /// <summary>
        /// RefundAmount is decimal, so refund sums stay exact in base ten, unlike the double
        /// amounts of FBOPaymentList.
        /// </summary>
        public decimal RefundAmount { get; set; }
    }

    public class MobSOLSANIXWalletDeskTopInput
    {
        public string FBOId { get; set; }
    }

    public class MobFobWalletDetails
    {
        public string DId { get; set; }
        public string FBOId { get; set; }
        public string AvlAmount { get; set; }
        public string MaxAmount { get; set; }
        public string MinAmount { get; set; }
        /// <summary>
        /// The limits, the fee percentage and the amounts are strings, and each limit message is
        /// paired by name with its check.
        /// </summary>
        public string FeePrecentage { get; set; }
        public string MobileNo { get; set; }
        public string CompanyId { get; set; }
        public string MaxLimitAlreadyReachedMsg { get; set; }
        public string MaxLimitReachedMsg { get; set; }
        public string MinLimitMsg { get; set; }
        public string EmptyAmountMsg { get; set; }
        public string MaxRefundAmountMsg { get; set; }
        public string OtpExpiredMsg { get; set; }
        public string TimeOutOtpMsg { get; set; }
        public string ReqRefundMsg { get; set; }
        public string RefundModesMsg { get; set; }
    }

    public class MobFeatures
    {
        public string Feature { get; set; }
        /// <summary>
        /// StatusId is an int, so a feature without one reads as 0.
        /// </summary>
        public int StatusId { get; set; }
    }
}
