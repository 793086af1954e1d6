// Opens portTypeClient from the shipped App.config and calls the operation named on the command line:
//   Example.exe fileTransferOperation FROM_UNIT TO_UNIT FROM_SYS TO_SYS SOURCE_FILE BIZ_DATA FEEDBACK_OP SECRETS KEY
//   Example.exe bizOperation|bizOperationV1 FROM_UNIT TO_UNIT FROM_SYS TO_SYS BIZ_OPERATION KEY BIZ_DATA [OP1 .. OP30]
using System;
using System.Linq;
using PrilaRo.Mes.WebServer.TibcoServiceReference;

public static class Program {

    public static int Main(string[] args) {
        // Drops the operation name and pads with 37 nulls, so every index up to a[36] exists
        // whatever the argument count. Arguments left out reach the service as null, and extra
        // ones are ignored. For example, "bizOperation A B" gives a[0]="A", a[1]="B" and null from
        // a[2] on.
        string[] a = args.Skip(1).Concat(Enumerable.Repeat<string>(null, 37)).ToArray();
        // The parameterless constructor takes its endpoint from App.config. Because it runs before
        // the switch, an unknown operation name still reads the config before the usage message is
        // printed.
        using (portTypeClient client = new portTypeClient()) {
            // With no arguments FirstOrDefault gives null, which falls to the default usage
            // branch.
            switch (args.FirstOrDefault()) {
                case "fileTransferOperation":
                    // The nine positions follow the first usage line, and the string the service
                    // returns is printed as it is.
                    Console.WriteLine(client.fileTransferOperation(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8]));
                    return 0;
                case "bizOperation":
                    // Passes 37 values: the seven named fields, then OP1 to OP30, which stay null
                    // unless given on the command line.
                    Console.WriteLine(client.bizOperation(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8], a[9], a[10], a[11], a[12], a[13], a[14], a[15], a[16], a[17], a[18], a[19], a[20], a[21], a[22], a[23], a[24], a[25], a[26], a[27], a[28], a[29], a[30], a[31], a[32], a[33], a[34], a[35], a[36]));
                    return 0;
                case "bizOperationV1":
                    string message, bizData, reqId, errorCode, overToUnits, activityName;
                    // Only the status comes back as the return value. The other six results arrive
                    // through out parameters and are printed one per line below.
                    string status = client.bizOperationV1(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8], a[9], a[10], a[11], a[12], a[13], a[14], a[15], a[16], a[17], a[18], a[19], a[20], a[21], a[22], a[23], a[24], a[25], a[26], a[27], a[28], a[29], a[30], a[31], a[32], a[33], a[34], a[35], a[36],
                        out message, out bizData, out reqId, out errorCode, out overToUnits, out activityName);
                    Console.WriteLine("Status: " + status);
                    Console.WriteLine("Message: " + message);
                    Console.WriteLine("BizData: " + bizData);
                    Console.WriteLine("ReqId: " + reqId);
                    Console.WriteLine("ErrorCode: " + errorCode);
                    Console.WriteLine("OverToUnits: " + overToUnits);
                    Console.WriteLine("ActivityName: " + activityName);
                    return 0;
                default:
                    // Exit code 2 marks bad usage. Service faults are not caught here, so they end
                    // the process with an exception rather than a return code.
                    Console.Error.WriteLine("usage: Example.exe fileTransferOperation|bizOperation|bizOperationV1 ARGS...");
                    return 2;
            }
        }
    }
}
