/*
 * Borderless, topmost splash form that shows a product logo and a label naming the item being
 * checked for updates. AISName picks the logo from a product code. Message turns a raw key, or
 * key=value text, into an Italian label and shows or hides the form to match.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace StudioLiveUpdate
{

    public partial class SplashScreenWindow : Form
    {

        public SplashScreenWindow()
        {
            InitializeComponent();
        }

        public string AISName
        {
            set
            {
                // This property is write-only. "PRO", "INF", "VEN" and "PHW" each get their own
                // logo bitmap; any other code, including null, falls through to the generic one.
                switch (value)
                {
                    case "PRO":
                        PBoxLogo.Image = Resources.BaseResource.LogoProfim;
                        break;
                    case "INF":
                        PBoxLogo.Image = Resources.BaseResource.LogoInfantia;
                        break;
                    case "VEN":
                        PBoxLogo.Image = Resources.BaseResource.LogoVenere;
                        break;
                    case "PHW":
                        PBoxLogo.Image = Resources.BaseResource.LogoPhronesis;
                        break;
                    default:
                        PBoxLogo.Image = Resources.BaseResource.LogoGeneric;
                        break;
                } 
            }
        }

        public string Message
        {
            // Returns the displayed label, not the text last assigned, so reading it back after
            // setting "BDPF=3.2" gives "Farmaci".
            get
            {
                return LabelElement.Text;
            }
            set
            {
                string aValue = value;
                string labelValue;
                // Only the part before the first '=' is used, and with no '=' the whole text is
                // the key. Example: "BDTS=2.1" yields the key "BDTS" and the label "Testi".
                int p = aValue.IndexOf("=");
                if (p < 0)
                {
                    p = aValue.Length;
                }
                aValue = aValue.Substring(0, p);
                switch (aValue)
                {
                    case "BDET":
                        labelValue = "Esenzioni ticket";
                        break;
                    case "BDOB":
                        labelValue = "File obbligatorio";
                        break;
                    case "BDPA":
                        labelValue = "Prestazioni aggiuntive";
                        break;
                    case "BDBS":
                        labelValue = "Bilanci di salute";
                        break;
                    case "BDTB":
                        labelValue = "Tabelle";
                        break;
                    case "BDMR":
                        labelValue = "Moduli regionali";
                        break;
                    case "BDTS":
                        labelValue = "Testi";
                        break;
                    case "BDPS":
                        labelValue = "Prestazioni specialistiche";
                        break;
                    case "BDPF":
                        labelValue = "Farmaci";
                        break;
                    case "BDPI":
                        labelValue = "Interazioni";
                        break;
                    // This marker is the only key that maps to an empty label, which hides the
                    // form; any unknown key shows "Altri elementi".
                    case "%%HIDEME%%":
                        labelValue = "";
                        break;
                    default:
                        labelValue = "Altri elementi";
                        break;
                }
                // Visibility follows the label: any non-empty label shows the form.
                Visible = ((labelValue != "") ? true : false);
                LabelElement.Text = labelValue;
            }
        }
    }

}
