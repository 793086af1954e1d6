// Stand-in for the remote file-transfer/business-operation service, which can't be had here.
// It hosts the project's own portType contract in a ServiceHost with BasicHttpBinding and
// answers from what it does with the request under a root folder: no canned values.
using System;
using System.IO;
using System.ServiceModel;
using PrilaRo.Mes.WebServer.TibcoServiceReference;

namespace MftServiceStandIn {

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class MftService : portType {

        private readonly string root;

        public MftService(string root) {
            this.root = root;
        }

        private string TargetFolder(string toUnit, string toSys) {
            string folder = Path.Combine(root, toUnit ?? "", toSys ?? "");
            Directory.CreateDirectory(folder);
            return folder;
        }

        private string WriteBizData(bizOperationRequest request) {
            string path = Path.Combine(TargetFolder(request.toUnit, request.toSys), request.bizOperation + ".txt");
            File.WriteAllText(path, request.bizData ?? "");
            return path;
        }

        public fileTransferOperationResponse fileTransferOperation(fileTransferOperationRequest request) {
            if (!File.Exists(request.sourceFileName))
                return new fileTransferOperationResponse("ERROR: no such file: " + request.sourceFileName);
            string target = Path.Combine(TargetFolder(request.toUnit, request.toSys), Path.GetFileName(request.sourceFileName));
            File.Copy(request.sourceFileName, target, true);
            return new fileTransferOperationResponse(target);
        }

        public bizOperationResponse bizOperation(bizOperationRequest request) {
            try {
                return new bizOperationResponse(WriteBizData(request));
            } catch (Exception e) {
                return new bizOperationResponse("ERROR: " + e.Message);
            }
        }

        public bizOperationV1Response bizOperationV1(bizOperationRequest request) {
            string reqId = Guid.NewGuid().ToString();
            try {
                string path = WriteBizData(request);
                return new bizOperationV1Response("OK", "written to " + path, File.ReadAllText(path), reqId, "", request.toUnit, request.bizOperation);
            } catch (Exception e) {
                return new bizOperationV1Response("ERROR", e.Message, request.bizData, reqId, e.GetType().Name, request.toUnit, request.bizOperation);
            }
        }
    }

    public static class Program {

        // Usage: MftServiceStandIn.exe ADDRESS ROOT_FOLDER
        public static int Main(string[] args) {
            if (args.Length != 2) {
                Console.Error.WriteLine("usage: MftServiceStandIn.exe ADDRESS ROOT_FOLDER");
                return 2;
            }
            using (ServiceHost host = Open(args[0], args[1])) {
                Console.WriteLine("MFT service stand-in listening on " + args[0] + ", files under " + Path.GetFullPath(args[1]));
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }

        public static ServiceHost Open(string address, string root) {
            ServiceHost host = new ServiceHost(new MftService(root));
            host.AddServiceEndpoint(typeof(portType), new BasicHttpBinding(), address);
            host.Open();
            return host;
        }
    }
}
