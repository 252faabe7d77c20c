// Replaces the e-invoice web service WebService1 (an outside SOAP 1.1 server, namespace
// http://tempuri.org/, operations HelloWorld, CancelPay and CancelPay_SKP) that the generated client
// OrderService.SKPDZFP.WebService1SoapClient calls: served over HTTP on 127.0.0.1 at a free port.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace EInvoice
{
    /// <summary>
    /// Takes red-invoice (reversal) requests: checks their totals against the detail lines, the invoice
    /// kind and, for the all-electronic kind, the original serial; keeps each accepted request by its
    /// request serial and refuses a second one with the same serial.
    /// </summary>
    public class WebService1 : IDisposable
    {
        /// <summary>kptype of a red (reversing) invoice, the one for returned goods; "2" is a normal issue.</summary>
        public const string RedInvoiceKind = "1";

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Tns = "http://tempuri.org/";

        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        /// <summary>Accepted reversals: the request body (CancelPay or CancelPay_SKP element) by request serial.</summary>
        public readonly Dictionary<string, XElement> Accepted = new Dictionary<string, XElement>();

        /// <summary>The service address, e.g. http://127.0.0.1:40123/WebService1.asmx.</summary>
        public string Url { get; private set; }

        public WebService1()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Url = "http://127.0.0.1:" + port + "/WebService1.asmx";
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                string reply;
                try
                {
                    reply = Handle(context.Request);
                }
                catch (Exception ex)
                {
                    status = 500;
                    reply = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message)).ToString();
                }
                byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + Soap
                    + "\"><soap:Body>" + reply + "</soap:Body></soap:Envelope>");
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>Answers one SOAP 1.1 request with the response element of its operation.</summary>
        private string Handle(HttpListenerRequest request)
        {
            if (request.ContentType == null || !request.ContentType.StartsWith("text/xml"))
            {
                throw new InvalidOperationException("只接受SOAP 1.1请求(text/xml)：" + request.ContentType);
            }
            XDocument envelope = XDocument.Load(request.InputStream);
            XElement body = envelope.Root.Element(Soap + "Body");
            XElement call = body == null ? null : body.Elements().FirstOrDefault();
            if (call == null || call.Name.Namespace != Tns)
            {
                throw new InvalidOperationException("不是SOAP 1.1请求");
            }
            string operation = call.Name.LocalName;
            if (operation == "HelloWorld")
            {
                return new XElement(Tns + "HelloWorldResponse", new XElement(Tns + "HelloWorldResult", "Hello World")).ToString();
            }
            if (operation != "CancelPay" && operation != "CancelPay_SKP")
            {
                throw new InvalidOperationException("未知操作：" + operation);
            }
            string serial = Text(call, "orderno");
            string message;
            int code = Reverse(operation, call, serial, out message);
            return new XElement(Tns + operation + "Response",
                new XElement(Tns + operation + "Result", code),
                new XElement(Tns + "fpqqlsh", serial),
                new XElement(Tns + "message", message)).ToString();
        }

        /// <summary>Checks one reversal and keeps it; 0 when accepted, else an error code with the reason.</summary>
        private int Reverse(string operation, XElement call, string serial, out string message)
        {
            long hsje = Cents(call, "hsje"), bhsje = Cents(call, "bhsje"), se = Cents(call, "se");
            if (hsje != bhsje + se)
            {
                message = "价税合计不等于金额加税额：" + hsje + " != " + bhsje + " + " + se;
                return 1;
            }
            long lineHsje = 0, lineBhsje = 0, lineSe = 0;
            XElement detail = call.Element(Tns + "detail");
            foreach (XElement line in detail == null ? new XElement[0] : detail.Elements(Tns + "BillingDetail"))
            {
                long h = Cents(line, "hsje"), b = Cents(line, "bhsje"), s = Cents(line, "se");
                if (h != b + s)
                {
                    message = "明细" + Text(line, "inx") + "价税合计不等于金额加税额";
                    return 1;
                }
                lineHsje += Math.Abs(h);
                lineBhsje += Math.Abs(b);
                lineSe += Math.Abs(s);
            }
            if (lineHsje != Math.Abs(hsje) || lineBhsje != Math.Abs(bhsje) || lineSe != Math.Abs(se))
            {
                message = "合计与明细不符";
                return 2;
            }
            if (Text(call, "kptype") != RedInvoiceKind)
            {
                message = "开票类型不是红票：" + Text(call, "kptype");
                return 3;
            }
            if (operation == "CancelPay_SKP" && Text(call, "oldfpqqlsh") == "")
            {
                message = "缺少原发票请求流水号";
                return 4;
            }
            lock (Accepted)
            {
                if (serial == "" || Accepted.ContainsKey(serial))
                {
                    message = "请求流水号为空或已冲红：" + serial;
                    return 5;
                }
                Accepted.Add(serial, call);
            }
            message = "红字发票已受理：" + serial;
            return 0;
        }

        private static string Text(XElement parent, string name)
        {
            XElement element = parent.Element(Tns + name);
            return element == null ? "" : element.Value;
        }

        private static long Cents(XElement parent, string name)
        {
            string text = Text(parent, name);
            return text == "" ? 0 : (long)Math.Round(XmlConvert.ToDouble(text) * 100, MidpointRounding.AwayFromZero);
        }

        public void Dispose()
        {
            listener.Close();
            thread.Join(1000);
        }
    }
}
