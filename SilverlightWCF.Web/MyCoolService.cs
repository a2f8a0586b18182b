/*
 * WCF service working through the ASP.NET request context: two operations store and read back a
 * session string, one reports the caller's name under Windows impersonation, one returns a fault.
 */
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web;
using System.Security.Principal;

namespace SilverlightWCF.Web
{
    [ServiceContract(Namespace = "")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class MyCoolService
    {
        [OperationContract]
        public void ServiceCallOne(string message)
        {
            HttpContext.Current.Session["Test"] = message;
        }

        [OperationContract]
        public string ServiceCallTwo()
        {
            // Returns null if ServiceCallOne has not yet run in this session.
            return (string)HttpContext.Current.Session["Test"];
        }

        [OperationContract]
        public string WhoAmIAfterImpersonate()
        {
            // The cast throws unless the request was authenticated with a Windows identity.
            WindowsIdentity identity = (WindowsIdentity)HttpContext.Current.User.Identity;
            using (WindowsImpersonationContext ctx= identity.Impersonate())
            {
                return HttpContext.Current.User.Identity.Name;
            }
        }

        [OperationContract]
        public void ThrowException()
        {
            throw new FaultException("this is my Exception");
        }
    }
}
