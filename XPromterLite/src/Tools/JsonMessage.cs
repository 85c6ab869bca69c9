/*
 * Plain holder pairing a numeric type with message and value strings.
 */
namespace XPromterLite.Tools
{
    public class JsonMessage
    {
        public int type { get; set; }
        public string message { get; set; }
        public string value { get; set; }
    }
}
