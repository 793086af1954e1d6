/*
 * Each test gets a new temp root folder and a free loopback port, hosts MftService there through
 * Open in the constructor, and closes the host and deletes the folder in Dispose, since xUnit
 * builds a fresh instance per test. The tests build portTypeClient three ways: from the default
 * App.config endpoint, from a named endpoint with an address, and from an explicit binding and
 * address. They check that each returned string is the path the service wrote under root and that
 * the file holds the data sent. Two tests cover construction and connection failures.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using PrilaRo.Mes.WebServer.TibcoServiceReference;
using Xunit;

// Each test talks through portTypeClient to the stand-in service hosted on a free loopback port.
public class PortTypeClientTests : IDisposable {

    private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    /// <summary>
    /// Field initializers run before the constructor, so the address and its port are fixed by the
    /// time Open is called.
    /// </summary>
    private readonly string address = "http://127.0.0.1:" + FreePort() + "/MFT_Service";
    private readonly ServiceHost host;

    public PortTypeClientTests() {
        host = MftServiceStandIn.Program.Open(address, root);
    }

    public void Dispose() {
        host.Close();
        if (Directory.Exists(root))
            Directory.Delete(root, true);
    }

    /// <summary>
    /// Port 0 lets the OS choose an unused loopback port. The listener is stopped before returning
    /// so that the port can be bound by the host.
    /// </summary>
    private static int FreePort() {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Fills the seven leading arguments and passes null for the 30 trailing ones. The service
    /// builds its path from toUnit "U2", toSys "S2" and the operation, giving root/U2/S2/Order.txt
    /// for "Order".
    /// </summary>
    private string BizOperation(portTypeClient client, string operation, string bizData) {
        return client.bizOperation("U1", "U2", "S1", "S2", operation, "key", bizData,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
    }

    [Fact]
    public void DefaultConstructorOpensTheShippedConfigEndpoint() {
        using (portTypeClient client = new portTypeClient()) {
            Assert.IsType<BasicHttpBinding>(client.Endpoint.Binding);
            // The binding is checked as read from config, then the address is pointed at this
            // test's host, so the call does not depend on the configured address.
            client.Endpoint.Address = new EndpointAddress(address);
            Assert.Equal(Path.Combine(root, "U2", "S2", "Order.txt"), BizOperation(client, "Order", "x"));
        }
    }

    [Fact]
    public void BizOperationReturnsTheServiceResult() {
        // The name must match an endpoint in the test config. The address argument replaces the
        // address configured for that endpoint.
        using (portTypeClient client = new portTypeClient("intfwsBizOperationEndpoint0", address)) {
            string result = BizOperation(client, "Order", "<order id=\"1\"/>");
            Assert.Equal(Path.Combine(root, "U2", "S2", "Order.txt"), result);
            Assert.Equal("<order id=\"1\"/>", File.ReadAllText(result));
        }
    }

    [Fact]
    public void BizOperationV1HandsBackEachOutValue() {
        using (portTypeClient client = new portTypeClient(new BasicHttpBinding(), new EndpointAddress(address))) {
            string message, bizData, reqId, errorCode, overToUnits, activityName;
            string status = client.bizOperationV1("U1", "U2", "S1", "S2", "Ship", "key", "payload",
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                out message, out bizData, out reqId, out errorCode, out overToUnits, out activityName);
            Assert.Equal("OK", status);
            Assert.Equal("written to " + Path.Combine(root, "U2", "S2", "Ship.txt"), message);
            Assert.Equal("payload", bizData);
            // reqId is a new Guid on every call, so only its format can be checked.
            Assert.True(Guid.TryParse(reqId, out _));
            // On success errorCode is empty, and overToUnits and activityName echo toUnit and
            // bizOperation.
            Assert.Equal("", errorCode);
            Assert.Equal("U2", overToUnits);
            Assert.Equal("Ship", activityName);
        }
    }

    [Fact]
    public void FileTransferOperationReturnsTheServiceResult() {
        // GetTempFileName creates the source outside root. The copy lands under root/U2/S2 with
        // the same file name, and the source is deleted at the end.
        string source = Path.GetTempFileName();
        File.WriteAllText(source, "content");
        using (portTypeClient client = new portTypeClient(new BasicHttpBinding(), new EndpointAddress(address))) {
            string result = client.fileTransferOperation("U1", "U2", "S1", "S2", source, "data", "feedback", "secrets", "key");
            Assert.Equal(Path.Combine(root, "U2", "S2", Path.GetFileName(source)), result);
            Assert.Equal("content", File.ReadAllText(result));
        }
        File.Delete(source);
    }

    [Fact]
    public void EndpointNameMissingFromTheConfigIsRefused() {
        // An endpoint name absent from the config makes the constructor throw before any network
        // use.
        Assert.Throws<InvalidOperationException>(() => new portTypeClient("noSuchEndpoint"));
    }

    [Fact]
    public void CallWhereNoServiceListensFails() {
        // A fresh FreePort call gives a port where nothing listens, so the call fails with
        // EndpointNotFoundException instead of returning a service result.
        using (portTypeClient client = new portTypeClient("intfwsBizOperationEndpoint0", "http://127.0.0.1:" + FreePort() + "/MFT_Service")) {
            Assert.Throws<EndpointNotFoundException>(() => BizOperation(client, "Order", "x"));
        }
    }
}
