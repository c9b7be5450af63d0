/*
 * Plain JSON targets for the server config: timer values, per-platform app versions, and server
 * addresses nested by group name, then role such as Primary, then IP and port.
 */
using System.Collections.Generic;

public class VerifyServers
{
    public PaymentTimers Timers;
    public PlatfromCollection Versions;

    public Dictionary<string, VerifyDictionary> Servers = new Dictionary<string, VerifyDictionary>();
}

public class VerifyDictionary
{
    public Dictionary<string, JsonCollection> JsonDict = new Dictionary<string, JsonCollection>();
}

public class JsonCollection
{
    public string IPAdress;
    public int Port;
}

public class PaymentTimers
{
    public float VerifyPaymentTime;
    public float VerifyDelayPaymentTime;
    public float FirstMinuteVerifyTime;
}
