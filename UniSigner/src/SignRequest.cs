using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
namespace UniSigner
{
    public class SignRequest
    {

        /// <summary>
        /// 1. HTTP POST request (tham khảo)
        /// 2. HTTP GET request
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// Xử lý upload file lên server
        /// </summary>
        public string UploadHandleUrl { get; set; }
        /// <summary>
        /// Input File upload
        /// </summary>
        public string FileInput { get; set; }
        /// <summary>
        /// Tên file sau khi ký xong
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// Mã Token: Dùng để upload, có thể thay đổi trước khi ký.
        /// </summary>
        public JObject Auth { get; set; }

        public string Data{ get; set; }

        public JObject Option { get; set; }

        //Khác 0 thì chia file thành nhiều phần để upload lần lượt
        public int Multi = 0;
       public SignRequest(JObject data)
        {
          

            // Missing keys become empty strings rather than null, so callers can compare these
            // without null checks.
            this.Method = (data.GetValue("method")??new JValue("")).ToString();
            this.UploadHandleUrl = (data.GetValue("uploadHandleUrl") ?? new JValue("")).ToString();
            this.FileInput = (data.GetValue("fileInput") ?? new JValue("")).ToString();
            this.FileName = (data.GetValue("fileName") ?? new JValue("")).ToString();

            // A missing key defaults to 0, but a value that is not an integer makes int.Parse
            // throw FormatException.
            this.Multi = int.Parse((data.GetValue("multi") ?? new JValue("0")).ToString());
         
            // A missing key leaves Auth null; a value that is not a JSON object throws
            // InvalidCastException. Option behaves the same.
            this.Auth = (JObject)data.GetValue("auth");
            this.Option = (JObject)(data.GetValue("option"));
            this.Data = (data.GetValue("data") ?? new JValue("")).ToString();
        }

        /// <summary>
        /// Leaves every string and object member null and Multi at 0.
        /// </summary>
        public SignRequest() { 
        
        }
    }

}
