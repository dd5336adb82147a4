/*
 * Plain holder of print options. Copies starts at 1, IsLandscape starts false, and the printer,
 * paper source and paper size names start null. Info is an untyped slot for anything else.
 */
namespace valvivex.Integra.Model.Settings
{
    public class IntegraPrinterSettings
    {
        public short Copies { get { return _copies; } set { _copies = value; } }
        public bool IsLandscape { get { return _isLandscape; } set { _isLandscape = value; } }
        public string PrinterName { get { return _printerName; } set { _printerName = value; } }
        public string PaperSource { get { return _paperSource; } set { _paperSource = value; } }
        public string PaperSize { get { return _paperSize; } set { _paperSize = value; } }
        public object Info { get; set; }
        private short _copies = 1;
        private bool _isLandscape;
        private string _printerName;
        private string _paperSource;
        private string _paperSize;
    }
}
