// Stand-in for WCFLib, the desktop's client library of the survey data service, which can't be
// had here. A real WCF client (BasicHttpBinding to serviceAddress) with the members PxForms'
// WcfProxy calls, and the service contract that stubs/SurveyDataService serves.
using System;
using System.ServiceModel;

namespace WCFLib
{
    [ServiceContract(Namespace = "urn:pxforms:surveydata")]
    public interface ISurveyDataService
    {
        /// <summary>The device id of a device name; a new name gets a new id.</summary>
        [OperationContract]
        string RegisterDevice(string deviceName);

        [OperationContract]
        bool HasSurveyForm(string device);

        /// <summary>The form waiting for the device ("" when none), with a new key for it.</summary>
        [OperationContract]
        string GetSurveyForm(string device, ref string key);

        [OperationContract]
        bool SubmitSurveyAnswers(string device, string answers, string key);

        /// <summary>True when the device's form changed or went away after key was issued.</summary>
        [OperationContract]
        bool IsFormOverwritten(string device, string key);

        [OperationContract]
        bool ResetOverwrittenFlag(string device);
    }

    public class SSSender : IDisposable
    {
        private readonly ChannelFactory<ISurveyDataService> _factory;
        private readonly ISurveyDataService _service;

        /// <summary>clientAddress is where the desktop could call back; this client makes no callbacks.</summary>
        public SSSender(string serviceAddress, string clientAddress)
        {
            _factory = new ChannelFactory<ISurveyDataService>(Binding(), serviceAddress);
            _service = _factory.CreateChannel();
        }

        /// <summary>The binding of both ends; forms with pictures are larger than the default quotas.</summary>
        public static BasicHttpBinding Binding()
        {
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = 64 * 1024 * 1024 };
            binding.ReaderQuotas.MaxStringContentLength = 64 * 1024 * 1024;
            return binding;
        }

        public string RegisterDevice(string deviceName) { return _service.RegisterDevice(deviceName); }

        public bool HasSurveyForm(string device) { return _service.HasSurveyForm(device); }

        public string GetSurveyForm(string device, ref string key) { return _service.GetSurveyForm(device, ref key); }

        public bool SubmitSurveyAnswers(string device, string answers, string key) { return _service.SubmitSurveyAnswers(device, answers, key); }

        public bool IsFormOverwritten(string device, string key) { return _service.IsFormOverwritten(device, key); }

        public bool ResetOverwrittenFlag(string device) { return _service.ResetOverwrittenFlag(device); }

        public void Dispose()
        {
            try
            {
                ((IClientChannel)_service).Close();
                _factory.Close();
            }
            catch (CommunicationException)
            {
                _factory.Abort();
            }
        }
    }
}
