namespace PelnoDor.Models
{
    internal partial class CEMDocXGenerator
    {
        private bool useDistance;
        private bool warningThresholdHighlight;
        private string _planimetryImagePath;
    }
}
