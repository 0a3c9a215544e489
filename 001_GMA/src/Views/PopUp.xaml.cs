/*
 * Renders a QR code as a PNG in a popup, from a passed-in code or, when none is given, from the
 * first code in the user's profile fetched over the REST API. The base code is kept in a field,
 * and each render appends an optional "<time>" Unix-seconds suffix and then an optional
 * "<account_id>" suffix. With the timestamp enabled, a timer redraws the code until the popup
 * leaves the popup stack.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GMA.Api;
using GMA.Models;
using QRCoder;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUp : PopupPage
    {
        /// <summary>
        /// Base code without suffixes; it is null until a code is supplied or downloaded.
        /// </summary>
        public string static_qr_code;
        public bool timer_on_qr;
        public bool has_associated_account;
        public int account_id;
        public PopUp(string qr_code, bool set_timer_on_qr, bool set_associated_account, int accountID)
        {
            InitializeComponent();

            // Only true flags are copied, so a false flag leaves the field false and account_id at
            // 0.
            if (set_timer_on_qr)
            {
                this.timer_on_qr = set_timer_on_qr;
            }

            if (set_associated_account)
            {
                this.has_associated_account = set_associated_account;
                this.account_id = accountID;
            }

            // Null and empty both count as no code and start the profile download.
            if (qr_code == null || qr_code == "")
            {
                // The loader is hidden once the downloaded code is drawn.
                this.Loader.IsVisible = true;
                DownloadDataAsync();
            }
            else
            {
                this.static_qr_code = qr_code;

                if (timer_on_qr)
                {
                    // Example: base "ABC" at Unix time 1000 with account 7 becomes
                    // "ABC<time>1000<account_id>7".
                    qr_code = qr_code + "<time>" + DateTimeOffset.Now.ToUnixTimeSeconds().ToString();
                }

                if (has_associated_account)
                {
                    qr_code = qr_code + "<account_id>" + this.account_id.ToString();
                }

                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                // Error correction level H keeps the code readable with roughly 30 percent of it
                // damaged.
                QRCodeData qrCodeData = qrGenerator.CreateQrCode(qr_code, QRCodeGenerator.ECCLevel.H);
                PngByteQRCode qrCode = new PngByteQRCode(qrCodeData);
                // Each module is drawn 20 pixels wide, with the quiet-zone border included.
                byte[] qrCodeBytes = qrCode.GetGraphic(20, drawQuietZones: true);
                // The lambda opens a fresh stream over the captured bytes each time the image is
                // read.
                Logo.Source = ImageSource.FromStream(() => new MemoryStream(qrCodeBytes));
            }

            // A supplied code containing "calendar_id" gets no refreshing timer. A downloaded code
            // always passes, since qr_code is still null or empty here.
            if (qr_code == null || !qr_code.Contains("calendar_id"))
            {
                if (timer_on_qr)
                {
                    // The code is redrawn every 3 seconds while the popup is open, once a fetched
                    // code has arrived.
                    Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                    {
                        bool open = PopupNavigation.Instance.PopupStack.Contains(this);
                        // While a download is pending, the timer keeps running without drawing.
                        if (open && static_qr_code != null)
                        {
                            RegenerateCode();
                        }
                        return open; // True = Repeat again, False = Stop the timer
                    });
                }

            }
        }

        /// <summary>
        /// download data from API
        /// </summary>
        private async Task DownloadDataAsync() 
        {
            MyProfile data = await RESTApi.GetMyProfile();
            // Only the first listed code is used, and it becomes the base for later redraws.
            string qrcode = data.qr_code_lists[0].qr_code_id;
            this.static_qr_code = qrcode;

            if (timer_on_qr)
            {
                qrcode = qrcode + "<time>" + DateTimeOffset.Now.ToUnixTimeSeconds().ToString();
            }

            if (has_associated_account)
            {
                qrcode = qrcode + "<account_id>" + this.account_id.ToString();
            }

            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(qrcode, QRCodeGenerator.ECCLevel.H);
            PngByteQRCode qrCode = new PngByteQRCode(qrCodeData);
            byte[] qrCodeBytes = qrCode.GetGraphic(20, drawQuietZones: true);
            Logo.Source = ImageSource.FromStream(() => new MemoryStream(qrCodeBytes));
            this.Loader.IsVisible = false;
        }

        /// <summary>
        /// Regenerate qr code 
        /// </summary>
        public async Task RegenerateCode()
        {
            // The payload is rebuilt from the stored base, so each new timestamp replaces the old
            // one instead of piling up.
            string qr_code = this.static_qr_code;
            if (timer_on_qr)
            {
                qr_code = qr_code + "<time>" + DateTimeOffset.Now.ToUnixTimeSeconds().ToString();
            }

            if (has_associated_account)
            {
                qr_code = qr_code + "<account_id>" + this.account_id.ToString();
            }

            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(qr_code, QRCodeGenerator.ECCLevel.H);
            PngByteQRCode qrCode = new PngByteQRCode(qrCodeData);
            byte[] qrCodeBytes = qrCode.GetGraphic(20, drawQuietZones: true);
            Logo.Source = ImageSource.FromStream(() => new MemoryStream(qrCodeBytes));
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // After removal, the next timer tick finds the popup off the stack and stops.
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

    }
}
