/*
 * A background thread takes requests one by one from the HttpListener and queues each to the
 * thread pool, so several can be answered at once, all calling the same FormMain. Answer sets the
 * JSON and CORS headers and writes what Call returns. Call reads the body, picks the FormMain
 * method by path and serialises its result. Stop ends the listener, and the loop's IsListening
 * check then ends the thread.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniSigner;

namespace UniSign
{
    /// <summary>
    /// Dịch vụ HTTPS cục bộ cho các trang web: mỗi đường dẫn gọi một hàm của FormMain, thân yêu cầu là
    /// JSON của SignRequest, kết quả trả về dạng JSON.
    /// </summary>
    public class SimpleWS
    {
        private HttpListener listener = new HttpListener();
        private FormMain form;

        public SimpleWS(int port, FormMain form)
        {
            this.form = form;
            // The + wildcard binds all host names on this port. Start runs inside the constructor,
            // so a failure to start throws out of new SimpleWS.
            listener.Prefixes.Add("https://+:" + port + "/");
            listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    // context is a new local on each pass, so each queued lambda answers its own
                    // request.
                    ThreadPool.QueueUserWorkItem(o => Answer(context));
                }
                catch (Exception ex)
                {
                    Log.println(ex.Message);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse res = context.Response;
            try
            {
                res.ContentType = "application/json; charset=utf-8";
                res.AddHeader("Access-Control-Allow-Origin", "*");
                res.AddHeader("Access-Control-Allow-Headers", "Content-Type");
                // An OPTIONS preflight gets only the CORS headers and an empty body. Every other
                // method, GET included, goes through Call.
                if (context.Request.HttpMethod != "OPTIONS")
                {
                    byte[] answer = Encoding.UTF8.GetBytes(Call(context.Request, res));
                    res.ContentLength64 = answer.Length;
                    res.OutputStream.Write(answer, 0, answer.Length);
                }
                res.Close();
            }
            catch (Exception ex)
            {
                Log.println(ex.Message);
            }
        }

        /// <summary>
        /// Gọi hàm của FormMain theo đường dẫn; khi hàm lỗi vẫn trả về response như nó đang có.
        /// </summary>
        private string Call(HttpListenerRequest req, HttpListenerResponse res)
        {
            JObject response = new JObject();
            try
            {
                string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
                // An empty or whitespace-only body is parsed as {}, because JObject.Parse rejects
                // empty text; this lets a bare GET reach paths such as /publickey.
                SignRequest request = new SignRequest(JObject.Parse(body.Trim() == "" ? "{}" : body));
                switch (req.Url.AbsolutePath)
                {
                    case "/xacthuc": form.ShowFormXacThuc(request, response); break;
                    case "/kyso": form.ShowFormKySo(request, response); break;
                    case "/importexcel": form.ImportExcel(request, response); break;
                    case "/openword": form.OpenWord(request, response); break;
                    // These three paths return their serialised result directly. The four above
                    // fill response instead and reach the serialisation at the end.
                    case "/publickey": return JsonConvert.SerializeObject(form.GetPublicKeyInfo());
                    case "/publickeywithsign": return JsonConvert.SerializeObject(form.GetPublicKeyInfoWithSign());
                    // Only a JSON true under onlyGetSignature selects the bare signature; a
                    // missing key or false gives false.
                    case "/signxml": return JsonConvert.SerializeObject(form.SignToXML(request.Data, request.Option != null && (bool?)request.Option["onlyGetSignature"] == true));
                    default: res.StatusCode = 404; break;
                }
            }
            catch (Exception ex)
            {
                Log.println(ex.ToString());
            }
            return response.ToString(Formatting.None);
        }
    }
}
