/*
 * Holds a domain code's type, id and name as plain auto-properties that raise no change notices.
 */
using GroupOffice.Common;

namespace GroupOffice.Organization.Model
{
    public class CircleDomainCodeViewModel : DataContextBase
    {
        public string codeType { get; set; }
        public string id { get; set; }
        public string name { get; set; }

    }
}
