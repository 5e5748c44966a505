using System.Drawing;

namespace PxUtils
{
    /// <summary>
    /// A signature pad as the form designer describes it: its layout, its custom message, its
    /// guide line, and the signature drawn on it.
    /// </summary>
    public interface ISigPadControl
    {
        bool hasValidSignature { get; }
        string SignatureImage { get; }
        Color BackColor { get; set; }
        int CustomMessageDock { get; set; }
        Point CustomMessageLocation { get; set; }
        Size CustomMessageSize { get; set; }
        string CustomMessageText { get; set; }
        int CustomMessageTextAlign { get; set; }
        Font Font { get; set; }
        Color ForeColor { get; set; }
        bool IsSignatureRequired { get; set; }
        Line Line { get; set; }
        Point Location { get; set; }
        string SigBase64 { get; set; }
        int SignatureDock { get; set; }
        Point SignatureLocation { get; set; }
        Size SignatureSize { get; set; }
        int SignatureSizeMode { get; set; }
        Size Size { get; set; }
    }
}
