/*
 * Fetches the remote server configuration once at Start, deserializes it into VerifyServers and
 * announces the outcome through the static OnJsonLoaded event, which BillingVerificator listens
 * to. The accessors then pick an address by group and role, such as Billings and Primary. They
 * throw a dictionary lookup exception if a key is missing, and a null reference before a
 * successful load.
 */
using JsonNet.PrivateSettersContractResolvers;
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;

public class Verify : SingletonMonoBehaviour<Verify>
{
    /// <summary>
    /// Used only when the VERIFY_CONFIG_URL environment variable is not set.
    /// </summary>
    private const string CONFIGS_URL = "http://203.0.113.10/RaftConfig";

    public static event System.Action<bool> OnJsonLoaded;

    private VerifyServers _verifiServers;
    /// <summary>
    /// Lets Json.NET fill properties that have private setters.
    /// </summary>
    private JsonSerializerSettings _jsonSettings = new JsonSerializerSettings
    {
        ContractResolver = new PrivateSetterContractResolver()
    };

    public JsonCollection PrimaryMultiplayerServer
    {
        get
        {
            return _verifiServers.Servers["MultiplayerServer"].JsonDict["Primary"];
        }
    }

    public JsonCollection SecondaryMultiplayerServer
    {
        get
        {
            return _verifiServers.Servers["MultiplayerServer"].JsonDict["Secondary"];
        }
    }

    public JsonCollection PrimaryRatingServer
    {
        get
        {
            return _verifiServers.Servers["Ratings"].JsonDict["Primary"];
        }
    }

    public JsonCollection SecondaryRatingServer
    {
        get
        {
            return _verifiServers.Servers["Ratings"].JsonDict["Secondary"];
        }
    }

    public JsonCollection PrimaryBundleServer
    {
        get
        {
            return _verifiServers.Servers["Bundles"].JsonDict["Primary"];
        }
    }

    public JsonCollection SecondaryBundleServer
    {
        get
        {
            return _verifiServers.Servers["Bundles"].JsonDict["Secondary"];
        }
    }

    public JsonCollection PrimaryBillingServer
    {
        get
        {
            return _verifiServers.Servers["Billings"].JsonDict["Primary"];
        }
    }

    public JsonCollection SecondaryBillingServer
    {
        get
        {
            return _verifiServers.Servers["Billings"].JsonDict["Secondary"];
        }
    }

    /// <summary>
    /// Always the Android entry of the versions block.
    /// </summary>
    public AppVersions SupportedAppVersions
    {
        get
        {
            return _verifiServers.Versions.Android;
        }
    }

    public bool JsonLoaded
    {
        get;
        private set;
    }

    public PaymentTimers Timers
    {
        get
        {
            return _verifiServers.Timers;
        }
    }

    void Start()
    {
        StartVerify();
        JsonLoaded = false;
    }

    public void StartVerify()
    {
        StartCoroutine(JsonGet());
    }

    IEnumerator JsonGet()
    {
        // The environment variable, when present, overrides the built-in config location; the
        // yield waits until the download finishes.
        var www = new WWW(System.Environment.GetEnvironmentVariable("VERIFY_CONFIG_URL") ?? CONFIGS_URL);   
        yield return www;
        if (www.error == null)
        {
            try
            {
                // Parse errors land in the catch below and are reported as false, leaving
                // JsonLoaded unchanged.
                _verifiServers = JsonConvert.DeserializeObject<VerifyServers>(www.text, _jsonSettings);
                JsonLoaded = true;
                Debug.Log("OnJsonLoaded");
                if (OnJsonLoaded != null)
                {
                    OnJsonLoaded(true);
                }
            }
            catch
            {
                if (OnJsonLoaded != null)
                {
                    OnJsonLoaded(false);
                }
            }
           
        }
        else
        {
            // Network or HTTP errors also report false.
            if (OnJsonLoaded != null)
            {
                OnJsonLoaded(false);
            }
        }
    }
}
