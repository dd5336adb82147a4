using System;
using System.Configuration;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using valvivex.it.LiveUpdates.Helpers;
using valvivex.it.LiveUpdates.Model;

namespace valvivex.it.LiveUpdates
{
    /// <summary>
    /// Client of the live update service; its address is the "LiveUpdatesServiceUrl" setting of the
    /// calling program's configuration, each method posted as JSON to that address plus its name.
    /// </summary>
    public class UpdatesManager
    {
        public class UpdateEventArgs : EventArgs
        {
            public CheckStatus UpdateStatus { get; set; }
        }

        public event EventHandler<UpdateEventArgs> CheckCompleted;

        /// <summary>
        /// Sends the product code and version with the operating system; true when the service has
        /// a newer version. A failed call is logged and thrown to the caller.
        /// </summary>
        public bool Check(Check check)
        {
            check.SetOSInformation();
            ICheckResponse response = Post<CheckResponse>("Check", check);
            LoggerHelper.Logger("Check " + check.ProductCode + " " + check.ProductVersion + ": " + response.Status + " " + response.Link);

            CheckCompleted?.Invoke(this, new UpdateEventArgs() { UpdateStatus = response.Status });
            return response.Status == CheckStatus.ToUpdate;
        }

        /// <summary>
        /// True only when the service answers Submitted; a failed call is logged and gives false.
        /// </summary>
        public bool SetProductLicenseVersion(SetProductLicenseVersion setProductLicenseVersion)
        {
            try
            {
                SetProductLicenseVersionResponse response = Post<SetProductLicenseVersionResponse>("SetProductLicenseVersion", setProductLicenseVersion);
                LoggerHelper.Logger("SetProductLicenseVersion " + setProductLicenseVersion.ProductUserId + " " + setProductLicenseVersion.LicenseVersion + ": " + response.Status);
                return response.Status == ProductLicenseVersionStatus.Submitted;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private T Post<T>(string method, object request)
        {
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    return serializer.Deserialize<T>(client.UploadString(ConfigurationManager.AppSettings["LiveUpdatesServiceUrl"] + method, serializer.Serialize(request)));
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Logger(ex);
                throw;
            }
        }
    }
}
