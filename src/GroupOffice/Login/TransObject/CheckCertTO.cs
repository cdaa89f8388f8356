/*
 * Certificate check response with no fields beyond the base transfer object.
 */
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    [System.Serializable, DataContract]
    public class CheckCertTO : BaseTransObject
    {
    }
}
