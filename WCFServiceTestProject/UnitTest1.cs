/*
 * Exercises a service hosted at localhost:11111 over binary-encoded SOAP on plain HTTP.
 * TestMethod1 reads the Set-Cookie header from one call's reply and sends it back as a Cookie
 * header on the next call, so the server can link the two calls. The other tests check the default
 * page, a call made without a cookie, the identity the service reports, and how a thrown exception
 * reaches the client. All tests need the site to be running before they start.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Net;
using System.Net.Http;
using System.ServiceModel;
using System.ServiceModel.Channels;
using WCFServiceTestProject.MyServiceReference;

namespace WCFServiceTestProject
{
    [TestClass]
    public class UnitTest1
    {
        public UnitTest1()
        {
        }

        private TestContext testContextInstance;

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get
            {
                return testContextInstance;
            }
            set
            {
                testContextInstance = value;
            }
        }

        [TestMethod]
        public void TestMethod1()
        {
            string cookie = string.Empty;
            EndpointAddress MyCoolServiceEndpoint = null;

            // A CustomBinding expects the encoder before the transport, and the transport element
            // must come last.
            CustomBinding binding = new CustomBinding();
            binding.Elements.Add(new BinaryMessageEncodingBindingElement());
            binding.Elements.Add(new HttpTransportBindingElement());

            MyCoolServiceEndpoint = new EndpointAddress("http://localhost:11111/MyCoolService.svc");

            using MyCoolServiceClient client = new MyCoolServiceClient(binding, MyCoolServiceEndpoint);

            // The scope makes OperationContext.Current the client channel's context, so the
            // reply's HTTP properties can be read after the call.
            using (OperationContextScope scope = new OperationContextScope(client.InnerChannel))
            {
                client.ServiceCallOne("my first message to the server");
                //Read the cookie
                HttpResponseMessageProperty httpResMessageProperty = (HttpResponseMessageProperty)OperationContext.Current.IncomingMessageProperties[HttpResponseMessageProperty.Name];
                // The Set-Cookie value is kept here and replayed on the second call.
                cookie = httpResMessageProperty.Headers["Set-Cookie"];
            }

            // A fresh scope limits the outgoing cookie header to the call made inside it.
            using (OperationContextScope scope = new OperationContextScope(client.InnerChannel))
            {
                //Write the cookie
                HttpRequestMessageProperty httpRequestMessage = new HttpRequestMessageProperty();
                httpRequestMessage.Headers["Cookie"] = cookie;
                // The HTTP transport reads this property by its Name key and adds its headers to
                // the outgoing request.
                OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequestMessage;

                string message = client.ServiceCallTwo();
                // The first call's text comes back only if the server matched the replayed cookie
                // to the first call.
                Assert.AreEqual("my first message to the server", message);
            }
        }

        [TestMethod]
        public void DefaultPageServesForm()
        {
            using (HttpClient http = new HttpClient())
            {
                // Result blocks until the asynchronous request completes.
                HttpResponseMessage response = http.GetAsync("http://localhost:11111/Default.aspx").Result;
                Assert.AreEqual(HttpStatusCode.OK, response.StatusCode);
                StringAssert.Contains(response.Content.ReadAsStringAsync().Result, "id=\"form1\"");
            }
        }

        [TestMethod]
        public void ServiceCallTwoWithoutSessionReturnsNull()
        {
            using MyCoolServiceClient client = new MyCoolServiceClient(ServiceBinding, ServiceAddress);
            // No cookie is sent, so the test expects no stored message.
            Assert.IsNull(client.ServiceCallTwo());
        }

        [TestMethod]
        public void WhoAmIAfterImpersonateNamesTheSiteAccount()
        {
            using MyCoolServiceClient client = new MyCoolServiceClient(ServiceBinding, ServiceAddress);
            // The test expects the service to report the same user name as the account running the
            // tests.
            Assert.AreEqual(System.Environment.UserName, client.WhoAmIAfterImpersonate());
        }

        [TestMethod]
        public void ThrowExceptionSendsFaultWithStatus200()
        {
            using MyCoolServiceClient client = new MyCoolServiceClient(ServiceBinding, ServiceAddress);
            // ThrowsExactly fails on any type derived from FaultException.
            FaultException fault = Assert.ThrowsExactly<FaultException>(() => client.ThrowException());
            Assert.AreEqual("this is my Exception", fault.Message);

            using ChannelFactory<IRequestChannel> factory = new ChannelFactory<IRequestChannel>(ServiceBinding, ServiceAddress);
            IRequestChannel channel = factory.CreateChannel();
            channel.Open();
            // A raw request channel exposes the reply's HTTP status. Soap12WSAddressing10 is the
            // binary encoder's default message version.
            Message reply = channel.Request(Message.CreateMessage(MessageVersion.Soap12WSAddressing10, "urn:MyCoolService/ThrowException"));
            Assert.IsTrue(reply.IsFault);
            // The fault is expected to arrive with status 200 rather than an HTTP error status.
            Assert.AreEqual(HttpStatusCode.OK, ((HttpResponseMessageProperty)reply.Properties[HttpResponseMessageProperty.Name]).StatusCode);
        }

        /// <summary>
        /// The binding and address shared by the newer tests, matching what TestMethod1 builds
        /// inline.
        /// </summary>
        private static readonly CustomBinding ServiceBinding = new CustomBinding(new BinaryMessageEncodingBindingElement(), new HttpTransportBindingElement());
        private static readonly EndpointAddress ServiceAddress = new EndpointAddress("http://localhost:11111/MyCoolService.svc");
    }
}
