/*
 * Plain data holders for login, registration, product, drop-down, invoice, courier-tracking and
 * app-version calls, read from or written as JSON. The output wrappers start their row lists
 * empty, so a call that adds no rows serializes them as [] rather than null. ShipWay,
 * ShipWayResponse, ShipWayExtraFields and WebHooks keep lowercase, underscored property names, so
 * serialized JSON carries exactly those keys; Newtonsoft ignores case when reading. ScanDetail is
 * the element type of both ShipWayResponse.scan and CourierDetails.CourierTrackerDetail, so scan
 * rows can move between the two without conversion.
 */
using System.Collections.Generic;

namespace SSDal
{
    // DTOs of CommonController.cs, .Mail.cs and .TrackingAndTokens.cs.

    public class CustLogin_Input
    {
        public string UserId { get; set; }
        public string Password { get; set; }
        public string NewPassword { get; set; }
        public string OTP { get; set; }
        /// <summary>
        /// Type is an int, so a request that leaves it out reads as 0 and cannot be told apart from
        /// an explicit 0. A non-numeric value fails deserialization of the whole body.
        /// </summary>
        public int Type { get; set; }
        public string AppNotification { get; set; }
    }

    public class CustRegister_Input
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Password { get; set; }
        public string Pincode { get; set; }
        public string SponsorNo { get; set; }
    }

    public class FBOInput
    {
        public string FBONo { get; set; }
    }

    public class GetProducts_Input
    {
        public string FBONo { get; set; }
        public string CategoryId { get; set; }
        public string SubCatId { get; set; }
        public string ProductId { get; set; }
        public string SearchText { get; set; }
    }

    public class GetCommonDropDownsFilter_Input
    {
        public string Action { get; set; }
        public string Id { get; set; }
    }

    public class MobGetProductListPname
    {
        public List<MobGetProductListPnamelist> ProductsList { get; set; } = new List<MobGetProductListPnamelist>();
    }

    public class MobGetProductListPnamelist
    {
        public string DisplayName { get; set; }
        public string MasterSKU { get; set; }
    }

    public class MobGetBulkApproval_input
    {
        public string FBONo { get; set; }
    }

    public class MobGetBulkApprovaloutput
    {
        public List<MobGetBulkApproval> MobGetBulkApproval { get; set; } = new List<MobGetBulkApproval>();
    }

    public class MobGetBulkApproval
    {
        public string BulkApprovalResponse { get; set; }
    }

    public class GetFAILEDInvoices_input
    {
        public string FBONo { get; set; }
    }

    public class GetFAILEDInvoices_output
    {
        public List<GetFAILEDInvoices> GetFAILEDInvoices { get; set; } = new List<GetFAILEDInvoices>();
    }

    public class GetFAILEDInvoices
    {
        /// <summary>
        /// Every column, amounts and dates included, is text, so totals, tax checks or date
        /// ordering need explicit parsing first.
        /// </summary>
        public string BillID { get; set; }
        public string OrderNo { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public string BillStatus { get; set; }
        public string GrossAmount { get; set; }
        public string BillAmount { get; set; }
        public string Tax_Amt { get; set; }
        public string HcAmt { get; set; }
        public string DiscountAmt { get; set; }
        public string Status { get; set; }
    }

    public class MobStoreNameinput
    {
        public string FBONo { get; set; }
    }

    public class MobStoreNameoutput
    {
        public string Result { get; set; }
    }

    public class MobGetRDOAddress_input
    {
        public string StateId { get; set; }
    }

    public class MobGetRDOAddress_output
    {
        public string Result { get; set; }
        public string StateName { get; set; }
        public string RDO { get; set; }
        public string InvHeaderLine1 { get; set; }
        public string InvHeaderLine2 { get; set; }
        public string InvHeaderLine3 { get; set; }
    }

    public class MobGetCommonDropDownsFilter_Output
    {
        public List<MobGetCommonDropDownsFilter> MobGetCommonDropDownsFilter { get; set; } = new List<MobGetCommonDropDownsFilter>();
    }

    public class MobGetCommonDropDownsFilter
    {
        public string StateName { get; set; }
        public string Value { get; set; }
    }

    public class GetAleoStrPolicies_input
    {
        public string UserType { get; set; }
    }

    public class MobGetAleoStrPolicies_output
    {
        public List<MobGetAleoStrPolicies> MobGetAleoStrPolicies { get; set; } = new List<MobGetAleoStrPolicies>();
    }

    public class MobGetAleoStrPolicies
    {
        public string Pid { get; set; }
        public string PolicyTypeName { get; set; }
        public string UserType { get; set; }
        public string PolicyDescription { get; set; }
    }

    public class PGStatusReq
    {
        public string TxnNo { get; set; }
        /// <summary>
        /// Amount is a decimal: a JSON number or numeric string binds, but a value that does not
        /// convert fails the whole request, unlike the string fields beside it.
        /// </summary>
        public decimal Amount { get; set; }
        public string TxnDate { get; set; }
        public string ReqUrl { get; set; }
        public string Response { get; set; }
    }

    public class PGStatusResp
    {
    }

    public class CourierDetails
    {
        public string Status { get; set; }
        public string Awbno { get; set; }
        public string Carrier { get; set; }
        public string CurrentStatus { get; set; }
        public string ExpectedDeliveryDate { get; set; }
        public string ErrorMsg { get; set; }
        /// <summary>
        /// Unlike the output wrappers in this file, these two lists have no initializer, so they
        /// stay null until assigned and readers must check before iterating.
        /// </summary>
        public List<ScanDetail> CourierTrackerDetail { get; set; }
        public List<CurrentStatus> currentStatuses { get; set; }
    }

    public class ScanDetail
    {
        /// <summary>
        /// These lowercase names are the JSON keys for both scan lists that use this type;
        /// deserialization would also accept other casings.
        /// </summary>
        public string time { get; set; }
        public string location { get; set; }
        public string status_detail { get; set; }
    }

    public class CurrentStatus
    {
        public string Text { get; set; }
        /// <summary>
        /// Status is a bool, so each status step serializes as true or false, never as text.
        /// </summary>
        public bool Status { get; set; }
    }

    public class ShipWay
    {
        public string status { get; set; }
        /// <summary>
        /// response is null when the JSON has no response object, so check it before reading awbno,
        /// scan or extra_fields.
        /// </summary>
        public ShipWayResponse response { get; set; }
    }

    public class ShipWayResponse
    {
        public string awbno { get; set; }
        public string carrier { get; set; }
        public string current_status { get; set; }
        public List<ScanDetail> scan { get; set; }
        /// <summary>
        /// extra_fields can be null in the same way; expected_delivery_date is the only value this
        /// shape keeps from it.
        /// </summary>
        public ShipWayExtraFields extra_fields { get; set; }
    }

    public class ShipWayExtraFields
    {
        public string expected_delivery_date { get; set; }
    }

    public class WebHooks
    {
        public string hash { get; set; }
        public string order_id { get; set; }
        public string awbno { get; set; }
        public string carrier { get; set; }
        public string current_status { get; set; }
    }

    public class ForceUpdate
    {
        /// <summary>
        /// Version numbers, ReleaseDate and Status are all strings. Ordinal comparison puts "1.10"
        /// before "1.9", so version checks must split and parse the parts.
        /// </summary>
        public string RowID { get; set; }
        public string iOS { get; set; }
        public string Android { get; set; }
        public string PelleNix { get; set; }
        public string ERP { get; set; }
        public string POS { get; set; }
        public string ReleaseDate { get; set; }
        public string Status { get; set; }
        public string iOSVersionUpdateMessage { get; set; }
        public string AndroidVersionUpdateMessage { get; set; }
    }
}
