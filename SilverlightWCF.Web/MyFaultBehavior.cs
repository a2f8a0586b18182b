/*
 * Endpoint behavior, registrable as a configuration extension, that attaches a dispatch message
 * inspector to the endpoint; the inspector rewrites the HTTP status of every outgoing fault reply
 * to 200 so Silverlight clients can read the fault body. CreateBehavior supplies the instance
 * configuration uses, and the other behavior hooks do nothing.
 */
using System;
using System.Web;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Net;

namespace SilverlightWCF.Web
{
    public class MyFaultBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Runs once per endpoint when the service opens; each reply on this endpoint then
            // passes through the inspector.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new SilverlightFaultMessageInspector());
        }
        #region IEndpointBehavior Members

        public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        #endregion

        public override Type BehaviorType
        {
            get { return typeof(MyFaultBehavior); }
        }

        /// <summary>
        /// WCF calls this to build the behavior when an endpoint's configuration names this
        /// extension.
        /// </summary>
        protected override object CreateBehavior()
        {
            return new MyFaultBehavior();
        }

        public class SilverlightFaultMessageInspector : IDispatchMessageInspector
        {
            public void BeforeSendReply(ref Message reply, object correlationState)
            {
                if (reply.IsFault)
                {
                    HttpResponseMessageProperty property = new HttpResponseMessageProperty();
                    property.StatusCode = HttpStatusCode.OK; // Silverlight cannot handle any other status code
                    reply.Properties[HttpResponseMessageProperty.Name] = property;
                }
            }
            
            /// <summary>
            /// The returned value reaches BeforeSendReply as correlationState, which it ignores.
            /// </summary>
            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                return null; // nothing to track
            }
        }
    }
}
