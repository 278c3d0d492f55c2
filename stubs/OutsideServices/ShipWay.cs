// Stand-in for the ShipWay shipping service: POST /shipway/pushOrderData records a shipment of an order and
// adds a scan with the given status; POST /shipway/getOrderShipmentDetails (what GetCourierTracking calls)
// answers the order's shipment with its scans, or status Failed for an order it does not know.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace OutsideServices
{
    /// <summary>
    /// Keeps one shipment per order id in memory: the first push creates it with the given air
    /// waybill number and carrier, or defaults, plus a "Data Received" scan, and every push then
    /// sets the current status and appends a scan for it. The details route reads the same record
    /// under the same lock.
    /// </summary>
    public static class ShipWay
    {
        class Shipment
        {
            public string Awbno, Carrier;
            public DateTime Booked = DateTime.Now;
            public List<object> Scans = new List<object>();
            public string Current;
        }

        static readonly ConcurrentDictionary<string, Shipment> Shipments = new ConcurrentDictionary<string, Shipment>();

        public static void Map(Routes routes)
        {
            routes["POST /shipway/pushOrderData"] = r =>
            {
                var body = JObject.Parse(r.Body);
                if (string.IsNullOrEmpty((string)body["username"])) return Response.Json(new { status = "Failed", message = "Invalid credentials" });
                string orderId = (string)body["order_id"];
                var shipment = Shipments.GetOrAdd(orderId, id => new Shipment
                {
                    Awbno = (string)body["awbno"] ?? "AWB" + Math.Abs(id.GetHashCode()),
                    Carrier = (string)body["carrier"] ?? "Delhivery",
                    Scans = { Scan("Data Received") }
                });
                lock (shipment)
                {
                    shipment.Current = (string)body["status"] ?? "Shipped";
                    shipment.Scans.Add(Scan(shipment.Current));
                }
                return Response.Json(new { status = "Success", awbno = shipment.Awbno });
            };
            routes["POST /shipway/getOrderShipmentDetails"] = r =>
            {
                var body = JObject.Parse(r.Body);
                if (string.IsNullOrEmpty((string)body["username"]) || string.IsNullOrEmpty((string)body["password"]))
                    return Response.Json(new { status = "Failed", message = "Invalid credentials" });
                if (!Shipments.TryGetValue((string)body["order_id"] ?? "", out var s))
                    return Response.Json(new { status = "Failed", message = "Order not found" });
                lock (s)
                    return Response.Json(new
                    {
                        status = "Success",
                        response = new
                        {
                            awbno = s.Awbno, carrier = s.Carrier, current_status = s.Current, scan = s.Scans.ToList(),
                            extra_fields = new { expected_delivery_date = s.Booked.AddDays(4).ToString("yyyy-MM-dd") }
                        }
                    });
            };
        }

        static object Scan(string status) =>
            new { time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), location = "Hub", status_detail = status };
    }
}
