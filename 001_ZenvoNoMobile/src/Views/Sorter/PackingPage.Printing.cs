/*
 * Builds a shipping label for the selected transfer order as an HTML page and hands it to the
 * platform print service, and separately sends a fixed word list to a receipt printer. The label
 * path fills a PrintLabel from the current company, the API URL and SelectedOrder. It then renders
 * the barcode into an image data URI and splices HTML-encoded fields into the markup. Finally it
 * wraps the markup in a WebView for IPrintService. If no print service is registered, either path
 * does nothing; print exceptions become an alert.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ZenvoNo.Mobile.Classes;

namespace ZenvoNo.Mobile.Views.Sorter
{
    public partial class PackingPage : ContentPage
    {
        /// <summary>
        /// Convert.ToString turns a null object into an empty string, and HtmlEncode escapes
        /// characters such as &lt;, &amp; and the apostrophe. This keeps values from breaking the
        /// markup or the single-quoted attributes they sit in; for example, "A&amp;B" becomes
        /// "A&amp;amp;B".
        /// </summary>
        private static string EncodeText(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }

        private async void btnPrint_Clicked(object sender, EventArgs e)
        {
            var G = new PrintLabel();

            // Every occurrence of "api/api/" is removed from the API URL, so a URL ending in that
            // segment becomes the site root. The company's image path is then appended to it.
            G.MainCompanyLogo = SharedClass.apiUrl.Replace("api/api/", "") + SharedClass.CurrentCompany.ImagePath;
            // The resulting string is both the value encoded into the barcode image and the
            // readable text printed beneath each barcode.
            G.Barcode = Convert.ToString((SelectedOrder.OrderId) + SharedClass.AddToBarcode);
            G.FromName = SharedClass.CurrentCompany.LocationName;
            G.ToName = SelectedOrder.LocationName;
            G.ShipmentType = "Transfer";
            // Only the date part is kept. In a custom format the slash stands for the current
            // culture's date separator, so the printed date can differ by device locale.
            G.Date = SelectedOrder.CreatedDate.Date.ToString("dd/MM/yyyy");
            G.Reference = SelectedOrder.OrderReference;

            var BarcodeBase64 = "";
            // The barcode image is requested at 200 by 80 from the platform barcode service.
            var barcode = DependencyService.Get<IBarcodeService>().ConvertImageStream(G.Barcode, 200, 80);
            using (var ms = new System.IO.MemoryStream())
            {
                // The stream is copied from its current position into memory so the whole image
                // can be turned into one byte array for Base64.
                barcode.CopyTo(ms);
                BarcodeBase64 = Convert.ToBase64String(ms.ToArray());
            }
            // The data URI prefix lets the image sit inline in an img src with no separate file.
            // Base64 characters need no HTML escaping, so this value is inserted unencoded.
            BarcodeBase64 = "data:image/jpeg;base64," + BarcodeBase64;

            var html = "";
            // The label is a bordered table with the logo, the barcode shown twice (top and lower
            // right) and date, reference, locations, weights and instructions cells. Every
            // interpolated field passes through EncodeText except the barcode data URI.
            html = @"<!DOCTYPE html>
                    <html lang='en' xmlns='http://www.w3.org/1999/xhtml'>
                    <head>
                        <meta charset='utf-8' />
                        <title>Print Label</title>
                    </head>
                    <body>
                        <style>
                            table, tr, td {
                                border: 2px solid black;
                                border-collapse: collapse;
                            }
                        </style>
                        <table>
                            <tbody>
                                <tr class=''>
                                    <td rowspan='3' width='10%' style='text-align: center; vertical-align: middle;'>
                                        <img src='" + EncodeText(G.MainCompanyLogo) + @"' width='100' />
                                    </td>
                                    <td rowspan='3' colspan='4' style='text-align: center; vertical-align: middle;'>
                                        <img src='" + BarcodeBase64 + @"' width='350' height='100' />
                                        <div>
                                            <span>" + EncodeText(G.Barcode) + @"</span>
                                        </div>
                                    </td>
                                    <td colspan='3' class=''>
                                        Date: " + EncodeText(G.Date) + @"
                                    </td>
                                    <td colspan='3' class=''>
                                        Destination Code:
                                    </td>
                                </tr>
                                <tr class='font-weight-boldest border-bottom-0'>
                                    <td colspan='3' class=''>Reference #: " + EncodeText(G.Reference) + @"</td>
                                    <td colspan='3' class=''>
                                        Product Type:
                                        " + EncodeText(G.ShipmentType) + @"
                                    </td>
                                </tr>
                                <tr class='font-weight-boldest border-bottom-0'>
                                    <td colspan='3' class=''>
                                        Company: " + EncodeText(G.FromName) + @" 
                                    </td>
                                    <td colspan='3' class=''>
                                       
                                    </td>
                                </tr>

                                <tr class='font-weight-boldest border-bottom-0'>

                                    <td colspan='5' class=''>
                                        From Location: " + EncodeText(G.FromName) + @"
                                    </td>

                                    <td colspan='5' class=''>
                                        To Location: " + EncodeText(G.ToName) + @"
                                    </td>
                                </tr>
                                <tr class='font-weight-boldest border-bottom-0'>
                                    <td colspan='2' class=''>
                                        Pieces: " + EncodeText(G.NumberOfPieces) + @"
                                        <br />Weight: " + EncodeText(G.ActualWeightKG) + @" Kg
                                        <br />Volumetric Weight: " + EncodeText(G.VolumeWeightCBM) + @" 
                                    </td>
                                    <td colspan='2' class=''>
                                         
                                    </td>
                                    <td rowspan='2' colspan='6' style='text-align: center; vertical-align: middle;'>
                                        <div style='text-align: center; vertical-align: middle;'>
                                            <img src='" + BarcodeBase64 + @"' width='350' height='100' />
                                            <div>
                                                <span>" + EncodeText(G.Barcode) + @"</span>
                                            </div>
                                        </div>
                                    </td>
                                </tr>
                                <tr class='font-weight-boldest border-bottom-0'>
                                    <td colspan='2' class=''>
                                        Special Instructions:
                                        " + EncodeText(G.DeliverySpecialInstructions) + @"
                                    </td>
                                    <td colspan='2' class=''>
                                        Content:
                                    </td>
                                </tr>
                            </tbody>

                        </table>
                        <label>You may contact Northwind Freight 24 / 7 hotline on 555-0100, by email to info@northwind-freight.example or visit our website www.northwind-freight.example</label>               
                    </body>
                    </html>";

            // HtmlWebViewSource makes the WebView render the string as a page rather than load a
            // URL.
            var source = new HtmlWebViewSource()
            {
                Html = html
            };

            // This WebView is never placed on screen; it exists only to carry the rendered label
            // to the print service.
            WebView webView = new WebView()
            {
                Source = source
            };
            // DependencyService returns the platform implementation, or null when none is
            // registered, in which case the label is silently not printed.
            var x = DependencyService.Get<IPrintService>();

            if (x != null)
            {
                // An empty string and null fill the two remaining arguments, unlike the receipt
                // path, which supplies a printer address and a word list.
                try { x.Print(webView, "", null); }
                catch (Exception ex)
                {
                    // Because the handler is async void, catching here is what keeps a print
                    // failure from going unobserved; the user sees the exception message instead.
                    await DisplayAlert("Error", "Failed to Print: " + ex.Message, "Close");
                }
            }
            return;
        }


        /// <summary>
        /// Sends a list of words rather than HTML to a printer addressed by the
        /// ZENVONO_RECEIPT_PRINTER environment variable, which yields null when unset. The WebView
        /// passed along is empty.
        /// </summary>
        private async void PrintToReceiptPrinter()
        {
            // The words go to the printer as raw strings; "&" is not HTML-encoded on this path.
            List<string> list = new List<string>() { "Hello", "From", "Demo App", "&", "Example Co", "Dubai" };

            WebView webView = new WebView();

            var x = DependencyService.Get<IPrintService>();

            if (x != null)
            {
                // Named arguments bind the address and word list to the matching parameters
                // regardless of their position.
                try { x.Print(webView, ipAddress: Environment.GetEnvironmentVariable("ZENVONO_RECEIPT_PRINTER"), wordsArray: list); }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", "Failed to Print: " + ex.Message, "Close");
                }
            }
            return;
        }
    }
}
