// Stand-in for the Atom payment gateway's transaction status service (GET .../paynetz/vfts, staging and live),
// as CheckPGStatus calls it: answers Atom's XML VerifyOutput; VERIFIED is SUCCESS only for an order a test
// has marked paid (POST /_test/paid), NODATA otherwise.
using System;
using System.Xml.Linq;

namespace OutsideServices
{
    public static class Atom
    {
        public static void Map(Routes routes)
        {
            routes["GET /atom-uat/paynetz/vfts"] = Status;
            routes["GET /atom/paynetz/vfts"] = Status;
        }

        static Response Status(Request r)
        {
            string txn = r.Query["merchanttxnid"] ?? "";
            if (string.IsNullOrEmpty(r.Query["merchantid"]) || txn == "")
                return new Response { Status = 400, ContentType = "text/xml", Body = new XElement("VerifyOutput", new XAttribute("VERIFIED", "INVALID")).ToString() };
            bool paid = State.Paid.ContainsKey(txn);
            return Response.Text(new XElement("VerifyOutput",
                new XAttribute("MerchantID", r.Query["merchantid"]), new XAttribute("MerchantTxnID", txn),
                new XAttribute("AMT", r.Query["amt"] ?? ""), new XAttribute("VERIFIED", paid ? "SUCCESS" : "NODATA"),
                new XAttribute("BID", paid ? "B" + Math.Abs(txn.GetHashCode()) : ""), new XAttribute("bankname", paid ? "Atom Bank" : ""),
                new XAttribute("atomtxnId", paid ? "AT" + Math.Abs(txn.GetHashCode()) : ""), new XAttribute("TxnDate", r.Query["tdate"] ?? "")).ToString(),
                "text/xml");
        }
    }
}
