// Stand-in for the desktop's survey data service, which can't be had here: a console ServiceHost
// of WCFLib's contract on 127.0.0.1 that keeps its state in a data folder.
//   SurveyDataService.exe [ADDRESS] [DATAFOLDER]
//   (defaults http://127.0.0.1:8089/SurveyDataService and ./data)
// In the data folder:
//   devices.txt            device name <TAB> device id, one a line
//   forms/ID.xml           the form waiting for device ID: a person puts it there
//   keys/ID.txt            key <TAB> hash of the form when the key was issued, one a line
//   answers/ID-TIME.xml    the answers submitted for device ID
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using WCFLib;

namespace SurveyDataService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class SurveyData : ISurveyDataService
    {
        private readonly string _data;

        public SurveyData(string data)
        {
            _data = data;
            foreach (string folder in new[] { "forms", "keys", "answers" })
                Directory.CreateDirectory(Path.Combine(_data, folder));
        }

        private string FormFile(string device) { return Path.Combine(_data, "forms", device + ".xml"); }

        private string KeyFile(string device) { return Path.Combine(_data, "keys", device + ".txt"); }

        /// <summary>The hash of the waiting form, "" when none waits.</summary>
        private string FormHash(string device)
        {
            if (!File.Exists(FormFile(device)))
                return "";
            using (var sha = SHA1.Create())
                return Convert.ToBase64String(sha.ComputeHash(File.ReadAllBytes(FormFile(device))));
        }

        private Dictionary<string, string> Keys(string device)
        {
            var keys = new Dictionary<string, string>();
            if (File.Exists(KeyFile(device)))
                foreach (string line in File.ReadAllLines(KeyFile(device)))
                    keys[line.Split('\t')[0]] = line.Split('\t')[1];
            return keys;
        }

        private void SaveKeys(string device, Dictionary<string, string> keys)
        {
            File.WriteAllLines(KeyFile(device), keys.Select(k => k.Key + "\t" + k.Value).ToArray());
        }

        public string RegisterDevice(string deviceName)
        {
            string file = Path.Combine(_data, "devices.txt");
            var devices = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToList() : new List<string[]>();
            string[] known = devices.FirstOrDefault(d => d[0] == deviceName);
            if (known != null)
                return known[1];
            string id = "PX" + (devices.Count + 1).ToString("0000");
            File.AppendAllText(file, deviceName + "\t" + id + Environment.NewLine);
            Console.WriteLine("Registered {0} as {1}", deviceName, id);
            return id;
        }

        public bool HasSurveyForm(string device)
        {
            return File.Exists(FormFile(device));
        }

        public string GetSurveyForm(string device, ref string key)
        {
            if (!File.Exists(FormFile(device)))
                return "";
            key = Guid.NewGuid().ToString("N");
            var keys = Keys(device);
            keys[key] = FormHash(device);
            SaveKeys(device, keys);
            return File.ReadAllText(FormFile(device), Encoding.UTF8);
        }

        public bool IsFormOverwritten(string device, string key)
        {
            string hash;
            return !Keys(device).TryGetValue(key ?? "", out hash) || hash != FormHash(device);
        }

        public bool ResetOverwrittenFlag(string device)
        {
            var keys = Keys(device);
            string hash = FormHash(device);
            foreach (string key in keys.Keys.ToList())
                keys[key] = hash;
            SaveKeys(device, keys);
            return true;
        }

        public bool SubmitSurveyAnswers(string device, string answers, string key)
        {
            if (FormHash(device) == "" || IsFormOverwritten(device, key))
                return false;
            string file = Path.Combine(_data, "answers", device + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xml");
            File.WriteAllText(file, answers, Encoding.UTF8);
            File.Delete(FormFile(device));
            File.Delete(KeyFile(device));
            Console.WriteLine("Answers of {0} kept in {1}", device, file);
            return true;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:8089/SurveyDataService";
            string data = Path.GetFullPath(args.Length > 1 ? args[1] : "data");
            using (var host = new ServiceHost(new SurveyData(data), new Uri(address)))
            {
                host.AddServiceEndpoint(typeof(ISurveyDataService), SSSender.Binding(), "");
                host.Open();
                Console.WriteLine("Survey data service at {0}, data in {1}", address, data);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
