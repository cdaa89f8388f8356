/*
 * Result holder for a database operation with a code, a message and a payload object; ToString
 * writes all three on one line and writes "null" when the payload is missing.
 */
using System.Text;

namespace GroupOffice.Common.Sqlite
{
    public class SqliteResultTO
    {

        public string code { get; set; }
        public string message { get; set; }
        public object obj { get; set; }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("code=").Append(this.code).Append(", message=").Append(this.message).Append(",obj=").Append(this.obj != null ? this.obj.ToString() : "null");
            return builder.ToString();
        }

    }
}
