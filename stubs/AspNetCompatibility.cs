// Stand-in for what Mono's WCF hosting lacks and IIS gives the site:
// - ASP.NET compatibility mode: Mono's .svc handler does not ask for session state, and operations
//   run on WCF's own dispatcher thread without HttpContext.Current. The module makes ASP.NET load the
//   session for every handler; the endpoint behavior hands the request's HttpContext to the operation.
// - WCF's fault replies: a FaultException reaches the client as that fault, with the HTTP status that
//   the reply's HttpResponseMessageProperty sets (Mono sends 500).
// - Windows sign-in: the module signs every caller in as the account that the site runs under.
using System;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;
using System.Web.SessionState;

namespace SilverlightWCF.Web
{
    public class AspNetCompatibilityModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            // Stand-in for Windows sign-in, which Mono lacks: every caller is signed in as the site's account.
            application.AuthenticateRequest += delegate
            {
                application.Context.User = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            };
            application.PostMapRequestHandler += delegate
            {
                HttpContext context = application.Context;
                if (context.Handler != null && !(context.Handler is IRequiresSessionState))
                    context.Handler = new SessionStateHandler(context.Handler);
            };
            // Mono sets 500 on a fault reply after it has applied the reply's HttpResponseMessageProperty.
            application.PreSendRequestHeaders += delegate
            {
                object status = application.Context.Items[typeof(HttpResponseMessageProperty)];
                if (status != null)
                    application.Context.Response.StatusCode = (int)status;
            };
        }

        public void Dispose()
        {
        }

        class SessionStateHandler : IHttpHandler, IRequiresSessionState
        {
            readonly IHttpHandler handler;

            public SessionStateHandler(IHttpHandler handler)
            {
                this.handler = handler;
            }

            public bool IsReusable
            {
                get { return false; }
            }

            public void ProcessRequest(HttpContext context)
            {
                handler.ProcessRequest(context);
            }
        }
    }

    public class AspNetCompatibilityBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new HttpContextInspector());
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new FaultExceptionHandler());
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public override Type BehaviorType
        {
            get { return typeof(AspNetCompatibilityBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new AspNetCompatibilityBehavior();
        }

        class HttpContextInspector : IDispatchMessageInspector
        {
            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                // Mono's RequestContext.Context.Source is the request's HttpContext; both are internal types.
                object requestContext = OperationContext.Current.RequestContext;
                object contextInfo = requestContext.GetType().GetProperty("Context").GetValue(requestContext, null);
                HttpContext.Current = (HttpContext)contextInfo.GetType().GetProperty("Source").GetValue(contextInfo, null);
                return null;
            }

            public void BeforeSendReply(ref Message reply, object correlationState)
            {
                // Keeps the status that earlier inspectors chose for the reply, for PreSendRequestHeaders.
                if (reply.Properties.ContainsKey(HttpResponseMessageProperty.Name))
                    HttpContext.Current.Items[typeof(HttpResponseMessageProperty)] = ((HttpResponseMessageProperty)reply.Properties[HttpResponseMessageProperty.Name]).StatusCode;
                HttpContext.Current = null;
            }
        }

        // Mono turns every exception of an operation, FaultException too, into an internal service fault.
        // Its FaultException(string) has an empty fault code, which cannot be written: send Sender instead.
        class FaultExceptionHandler : IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                return false;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                FaultException faultException = error as FaultException;
                if (faultException != null)
                    fault = Message.CreateMessage(version, new FaultCode("Sender"), faultException.Message, faultException.Action);
            }
        }
    }
}
