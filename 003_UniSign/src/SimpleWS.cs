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
            res.ContentType = "application/json; charset=utf-8";
            res.AddHeader("Access-Control-Allow-Origin", "*");
            res.AddHeader("Access-Control-Allow-Headers", "Content-Type");
            JObject response = new JObject();
            string[] values = null;
            try
            {
                if (context.Request.HttpMethod != "OPTIONS")
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    SignRequest request = new SignRequest(JObject.Parse(body.Trim() == "" ? "{}" : body));
                    switch (context.Request.Url.AbsolutePath)
                    {
                        case "/xacthuc": form.ShowFormXacThuc(request, response); break;
                        case "/kyso": form.ShowFormKySo(request, response); break;
                        case "/importexcel": form.ImportExcel(request, response); break;
                        case "/openword": form.OpenWord(request, response); break;
                        case "/publickey": values = form.GetPublicKeyInfo(); break;
                        case "/publickeywithsign": values = form.GetPublicKeyInfoWithSign(); break;
                        case "/signxml": values = form.SignToXML(request.Data, request.Option != null && (bool?)request.Option["onlyGetSignature"] == true); break;
                        default: res.StatusCode = 404; break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.println(ex.ToString());
            }
            try
            {
                if (context.Request.HttpMethod != "OPTIONS")
                {
                    byte[] answer = Encoding.UTF8.GetBytes(values != null ? JsonConvert.SerializeObject(values) : response.ToString(Formatting.None));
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
    }
}
