/*
 * RestSharp request that adds the "GO-Agent: GO-PC" header in both constructors, so each request
 * built through this type carries it.
 */
using GroupOffice.Util;
using RestSharp;

namespace GroupOffice.Common.Server.Restful
{
    class GORestRequest : RestRequest
    {        
        public GORestRequest(Method method)
            : base(method)
        {
            this.AddHeader("GO-Agent", "GO-PC");
        }

        public GORestRequest(string resource, Method method)
            : base(resource, method)
        {
            this.AddHeader("GO-Agent", "GO-PC");
        }
    }
}
