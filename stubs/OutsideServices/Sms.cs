// Stand-in for the bulk-SMS HTTP gateway that CommonController.SmsThroughGateWay calls (setting SmsGatewayURL):
// POST /sms/bulksms/bulksms (form: username, password, type, dlr, destination, message, source, tempid) accepts a message
// and answers "1701|<destination>|<message id>" as the gateway does; GET /sms/sent[?destination=] lists the
// messages accepted so far (what the phones would have received).
using System.Collections.Concurrent;
using System.Linq;

namespace OutsideServices
{
    public static class Sms
    {
        static readonly ConcurrentQueue<object[]> Sent = new ConcurrentQueue<object[]>();
        static int lastId;

        public static void Map(Routes routes)
        {
            routes["POST /sms/bulksms/bulksms"] = r =>
            {
                var form = (r.Body ?? "").Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                    .ToDictionary(p => p[0], p => System.Uri.UnescapeDataString(p[1].Replace('+', ' ')));
                string Field(string name) => form.TryGetValue(name, out var value) ? value : null;
                string destination = Field("destination"), message = Field("message");
                if (string.IsNullOrEmpty(destination) || string.IsNullOrEmpty(message)) return Response.Text("1706|invalid destination or message");
                string id = System.Threading.Interlocked.Increment(ref lastId).ToString();
                Sent.Enqueue(new object[] { id, destination, message, Field("tempid") ?? "", Field("source") ?? "" });
                return Response.Text("1701|" + destination + "|" + id);
            };
            routes["GET /sms/sent"] = r => Response.Json(Sent
                .Where(m => r.Query["destination"] == null || (string)m[1] == r.Query["destination"])
                .Select(m => new { id = m[0], destination = m[1], message = m[2], tempid = m[3], source = m[4] }));
        }
    }
}
