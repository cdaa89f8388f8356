/*
 * Plain data holder for a command's outcome: code, name, message and an attached object.
 */
namespace GroupOffice.Common
{
    public class CommandResultTO
    {
        public string code { get; set; }
        public string name { get; set; }
        public string message { get; set; }
        public object obj { get; set; }
    }
}
