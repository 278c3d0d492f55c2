using System.Collections.Generic;

namespace SSDal
{
    // DTOs of CommonController.Support.cs: support tickets, seller search, quantity limits.

    /// <summary>SearchText matches an FBO number or a name; StateId, CityId and Pincode narrow it down.</summary>
    public class FBOSearch
    {
        public string SearchText { get; set; }
        public string StateId { get; set; }
        public string CityId { get; set; }
        public string Pincode { get; set; }
    }

    public class MobGetFBOSearchResponce
    {
        public List<MobGetFBOSearch> MobFBOSearchList { get; set; } = new List<MobGetFBOSearch>();
    }

    public class MobGetFBOSearch
    {
        public string FBONo { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string City { get; set; }
    }

    /// <summary>ProductId 0 asks for every product with a quantity limit.</summary>
    public class GetMaxAvalQty
    {
        public string FBONo { get; set; }
        public int ProductId { get; set; }
    }

    public class MobGetMaxAvlQtyResponse
    {
        public List<MobGetMaxAvalQty> MobFBOMaxQtyList { get; set; } = new List<MobGetMaxAvalQty>();
    }

    public class MobGetMaxAvalQty
    {
        public int fboid { get; set; }
        public int productid { get; set; }
        public int maxallowedquantity { get; set; }
        public int quantity { get; set; }
        public int reservedquantity { get; set; }
        public int total { get; set; }
        public bool maxallowedquantityexceeded { get; set; }
        public bool reservedquantityexceeded { get; set; }
        public int availablemaxquantity { get; set; }
        public int availablereservedquantity { get; set; }
    }

    public class CustomerTicketIn
    {
        public string FBONumber { get; set; }
        public string Name { get; set; }
        public string EmailId { get; set; }
        public string MobileNumber { get; set; }
        public int QueryTypeId { get; set; }
        public int SubQueryId { get; set; }
        public string Description { get; set; }
    }

    /// <summary>No QueryTypeId lists the query types, a QueryTypeId its sub-queries.</summary>
    public class QueryTypeIn
    {
        public int QueryTypeId { get; set; }
    }
}
