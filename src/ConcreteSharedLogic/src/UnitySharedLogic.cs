/*
 * Runs the game state against a server: it reads the server address from a JSON config, syncs
 * time, registers the device, loads and hash-checks the save, and builds SharedLogic from it.
 * Start drives this as a chain of callbacks: SendSynchTime, SynchRequestHandler, SynchTime,
 * RegisterAndLoad, CheckHash, then InitializeWithSave or a social comparison, all through one
 * NetworkManager. Save uploads the serialized state when its hash has changed. Before that, it
 * writes a binary patch against the last uploaded bytes to a local file, which the next load
 * reapplies. CanSave, IsInitialized and _lastSendedData gate saving across these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DevToDev.Analytics;
using Managers;
using Newtonsoft.Json;
using Networking;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.Extensions;
using SharedLogic.Models;
using SharedLogic.SharedLogic.src.Core;
using SimpleUI;
using SimpleUI.YesNoDialog;
using SocialManager;
using UnityEngine;
using LiteNetLib;
using SharedLogic.Events;
using ConcreteSharedLogic.Modules;

namespace ConcreteSharedLogic.src
{
    public class UnitySharedLogic : SingletonMonoBehaviour<UnitySharedLogic>
    {
        /// <summary>
        /// Each entry point reads this to choose the offline path, which keeps the state in
        /// save.bin. OnAwake resets it to false, so the network path is the one taken.
        /// </summary>
        public static bool UseLocalState = false;
        public static int TimeToShowWarningWirhoutInternet = 20;
        /// <summary>
        /// Seconds of lost connection, summed from frame times in Update, after which the game
        /// saves and fully reloads.
        /// </summary>
        public static int TimeToRestartWithoutInternet = 30;
        static string SavePath;
        public SharedLogicCore SharedLogic;
        public bool IsInitialized;
        Networking.NetworkManager _network;

        public string InfoStatus;

        public const string IsSocialConnected = "UsingSocialFlag";
        /// <summary>
        /// File name under persistentDataPath read by SetServerIpAndPort; the JSON must hold the
        /// string keys ip and port.
        /// </summary>
        private string _serverConfigPath = "serverConfigProd.json";
        private bool _serverConfigSetted;
        private bool _needUpdate;
        /// <summary>
        /// Called once InitializeWithSave has built SharedLogic; it starts as an empty lambda so it
        /// can be invoked without a null check.
        /// </summary>
        public System.Action OnSlInitialized = () => { };
        protected override void OnAwake()
        {
            Time.timeScale = 1;

            UseLocalState = false;
            if (!UseLocalState)
            {               
                StatusesShower.Instance.Init(this);

                try
                {
                    // The config is read before the manager is built, so a missing file, a missing
                    // key or a bad port throws here and leaves _network null.
                    SetServerIpAndPort();
                    _network = new NetworkManager();
                }
                catch (Exception)
                {
                    Debug.LogError("Failed to initialize network");
                    // This is far above the 30-second restart limit; with _network null, Start
                    // stops early and no sync chain runs.
                    WithoutInternetTime = 1000;
                }
            }
            else
            {
                IsInitialized = true;
                InitializeLocal();
            }
        }

        public void StopNetwork()
        {
            if (UseLocalState) return;
           
        }

        private float _timer = 1;
        IEnumerator Start()
        {
            // Both detectors turn saving off first, so no state is uploaded after the problem is
            // found, then offer only a button that quits.
            CryptoData.OnCheatDetect = () =>
            {
                CanSave = false;
                YesNoDialog.Show(GameLocalization.Localize("cheater_title"),
                    GameLocalization.Localize("cheater_description"),
                    GameLocalization.Localize("cheater_button"),
                    Application.Quit
                  );
            };

            SharedTime.UnsyncTimeDetect = () =>
             {
                 CanSave = false;
                 YesNoDialog.Show(GameLocalization.Localize("time_bug_title"),
                     GameLocalization.Localize("time_bug_description"),
                     GameLocalization.Localize("ok_key"),
                     Application.Quit
                   );
             };
            // Set before the early exit below, so the delta path exists whichever mode is taken.
            _saveDeltaPath = Path.Combine(Application.persistentDataPath, "localData.d");

            if (UseLocalState || _network == null)
                yield break;

            // Stays false until InitializeWithSave finishes, which keeps Save from diffing or
            // uploading a state that is not loaded yet.
            IsInitialized = false;

            _network.Init();
            // Waits frame by frame with no time limit; meanwhile Update keeps counting offline
            // time and reloads once the restart limit is reached.
            while (_network.GetConnectionState() != ConnectionState.Connected)
            {
                InfoStatus = "Connecting To Server";
                yield return null;
            }
            Debug.Log("Server Connected ");

            // A player whose social flag was set by CompareVersions is re-authenticated before
            // syncing, so that registration can send the social id.
            if (PlayerPrefs.GetInt(IsSocialConnected, 0) == 1 && !ISocial.IsAuthenticated())
                TryConnectGP();
            else
                SendSynchTime(true);
        }

        void SetServerIpAndPort()
        {
            string serverConfig = File.ReadAllText($"{Application.persistentDataPath}/{_serverConfigPath}");
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(serverConfig);
            NetworkManager.ServerIp = dict["ip"];
            // Int32.Parse throws on a non-numeric port and the indexer throws on an absent key;
            // OnAwake catches both.
            NetworkManager.ServerPort = Int32.Parse(dict["port"]);
            _serverConfigSetted = true;
        }

        void TryConnectGP()
        {
            // Retry calls this method again and can repeat until it succeeds; both skip and
            // success continue with the time sync.
            ISocial.Authenticate((result) =>
            {
                if (result)
                    SendSynchTime(true);
                else
                    YesNoDialog.Show(GameLocalization.Localize("gp_failed_title"),
                    GameLocalization.Localize("gp_failed_desc"),
                        GameLocalization.Localize("repeat"),
                        TryConnectGP,
                            GameLocalization.Localize("skip"),
                            () =>
                            {
                                SendSynchTime(true);
                            });
            });
        }

        public ConnectionState GetConnectionState()
        {
            // Without a network object the state reads as Disconnected.
            return this._network?.GetConnectionState() ?? ConnectionState.Disconnected;
        }

        private void Update()
        {
            if (UseLocalState) return;

            // Flips every frame, so events are polled every second frame and only while not
            // Disconnected.
            _needUpdate = !_needUpdate;
            if (_needUpdate && GetConnectionState() != ConnectionState.Disconnected)
            {
                _network?.PollEvents();
            }


            // Without a network object the offline timer keeps what OnAwake set and the connection
            // checks below are skipped.
            if (_network == null)
            {
                return;
            }

            // Offline time adds up frame by frame. At 60 fps it reaches 30 after about 1800
            // frames. The state is then saved, which only writes the local delta because the
            // upload needs a connection, and the scene reloads.
            if (_network.GetConnectionState() != ConnectionState.Connected)
            {
                WithoutInternetTime += Time.deltaTime;
                if (WithoutInternetTime >= TimeToRestartWithoutInternet)
                {
                    Save();
                    Core.SceneLoader.FullReload();
                }
            }
            else
            {
                // A restored connection resets the counter, so drops shorter than the limit cause
                // no reload.
                Time.timeScale = 1;
                WithoutInternetTime = 0;
            }
        }


        void SendSynchTime(bool fullReloadIfFail)
        {

            Debug.Log("Syncing time");
            InfoStatus = "Syncing time";
            CmdRequest cmd = new CmdRequest();
            cmd.Init(CommandsCodes.DateTimeSync, TokenManager.Token, 5);
            // Success and failure both go to SynchRequestHandler, failure with null data, together
            // with the send time kept on the request.
            _network.Send(cmd, (data) =>
            {
                SynchRequestHandler(data, cmd.Time, fullReloadIfFail);
            }, (reason) => SynchRequestHandler(null, cmd.Time, fullReloadIfFail));
        }


        private void SynchRequestHandler(byte[] data, long time, bool fullReloadIfFail)
        {
            // An empty or failed first reply is treated as a connectivity probe and the sync is
            // sent once more; on a second failure the game reloads when fullReloadIfFail is true.
            if (data == null || data.Length == 0)// первый ответ для проверки интернет подключения не верен
            {
                Debug.Log("Syncing time [last]");
                CmdRequest cmd = new CmdRequest();
                cmd.Init(CommandsCodes.DateTimeSync, TokenManager.Token, 5);
                // The retry passes its own request time, so the sync is measured against the
                // second send.
                _network.Send(cmd, (result) =>
                {
                    if (result != null && result.Length > 0)
                    {
                        SynchTime(result, cmd.Time);
                    }
                    else
                    {
                        if (fullReloadIfFail)
                        {
                            Core.SceneLoader.FullReload();
                        }
                    }
                }, (reason) => { if (fullReloadIfFail) Core.SceneLoader.FullReload(); });
            }
            else
            {
                SynchTime(data, time);
            }
        }

        void SynchTime(byte[] data, long time)
        {
            Debug.Log("Time synced");
            SharedTime.SyncTime(data, time);

            Debug.Log("Network Registration");
            InfoStatus = "Receiving player data";
            // Without a token, registration runs twice. The first reply supplies a token, and the
            // second round, now holding that token, can add the social id and loads the save for
            // InitializeWithSave.
            if (String.IsNullOrEmpty(TokenManager.Token))
                RegisterAndLoad(RecreateToken);
            else
                RegisterAndLoad(InitializeWithSave);

        }

        void RecreateToken(byte[] data)
        {
            // The data loaded in the first round is discarded.
            RegisterAndLoad(InitializeWithSave);
        }

        void RegisterAndLoad(Action<byte[]> callback)
        {
            Debug.Log("StartRegistration");
            // Saving stays off until a callback such as InitializeWithSave or CompareVersions
            // turns it back on.
            CanSave = false;
            // The reply may name another account, which has not got this state yet.
            _lastSendedHash = 0;

            CmdRequest cmd = new CmdRequest();
            string deviceUid = SystemInfo.deviceUniqueIdentifier;
            // The social id is sent only together with an existing token; otherwise an empty
            // string goes in its place.
            string gpId = ISocial.IsAuthenticated() && !String.IsNullOrEmpty(TokenManager.Token) ? ISocial.GetId() : string.Empty;
            var datas = CmdRegistrationData.CreateData(deviceUid, gpId);
            cmd.Init(CommandsCodes.Registration, TokenManager.Token, 5, datas);
            _network.Send(cmd, (s) =>
            {
                Debug.Log("Registration done , loading save");
                // The registration reply is the token as UTF-8 text; it replaces the stored token
                // before LoadData is sent with it.
                TokenManager.Token = Encoding.UTF8.GetString(s);
                CmdRequest loadCmd = new CmdRequest();
                loadCmd.Init(CommandsCodes.LoadData, TokenManager.Token, 5);
                _network.Send(loadCmd, (d) =>
                {
                    // No failure handler is passed for either request.
                    CheckHash(d, callback);
                }, null);

            }, null);
        }


        void InitializeLocal()
        {
            // Offline path: load save.bin from persistentDataPath, or create a new state when the
            // file is absent.
            SavePath = Path.Combine(Application.persistentDataPath, "save.bin");
            if (File.Exists(SavePath))
                SharedLogic = ConcreteSLCreater.CreateNewSharedLogic(File.ReadAllBytes(SavePath));
            else
                SharedLogic = ConcreteSLCreater.CreateNewSharedLogic(null);
        }

        public void SaveLocal()
        {
            if (SharedLogic == null)
                return;
            SharedLogic.UpdateSerializedState();
            File.WriteAllBytes(SavePath, SharedLogic.SerializedState);
        }

        public static string GetSavePath()
        {
            return Path.Combine(Application.persistentDataPath, "save.bin");
        }

        public static void PrintSavePath()
        {
            // Same path as GetSavePath returns.
            SavePath = Path.Combine(Application.persistentDataPath, "save.bin");
            Debug.Log(SavePath);
        }

        public static void PrintToken()
        {
            Debug.Log(TokenManager.Token);
        }

        public static void DeleteLocalSave()
        {
            SavePath = Path.Combine(Application.persistentDataPath, "save.bin");
            Debug.Log(SavePath);
            if (File.Exists(SavePath))
                File.Delete(SavePath);
        }

        /// <summary>
        /// Seconds without a connection, counted in Update; OnAwake sets it to 1000 when setup
        /// fails.
        /// </summary>
        public float WithoutInternetTime;
        public float SaveTimer;
        /// <summary>
        /// Together with _lastSendedData, this records the last state the server confirmed; the
        /// data is the base that local deltas are diffed against.
        /// </summary>
        private int _lastSendedHash;
        private byte[] _lastSendedData;
        /// <summary>
        /// Set while a SaveData request is in flight, so Save sends only one at a time.
        /// </summary>
        private bool _saveInProgress;


        [ContextMenu("Save")]
        public void Save()
        {
            if (UseLocalState)
            {
                SaveLocal();
                return;
            }


            // Saving is off while registration runs, after a cheat or time check fails, and after
            // initialization fails.
            if (!CanSave)
                return;



            if (IsInitialized)
            {
                // The delta is written before the connection checks, so progress made offline
                // survives in the local file even when nothing is sent.
                SharedLogic.UpdateSerializedState();
                CreateNewDelta(_lastSendedData.ToArray(), SharedLogic.SerializedState.ToArray());
            }
            // Only one upload runs at a time; a call made while one is in flight still refreshes
            // the local delta above.
            if (_saveInProgress) return;

            if (_network == null || _network.GetConnectionState() != ConnectionState.Connected || !IsInitialized)
            {
                Debug.LogWarning("Try to save without internet");
                return;
            }


            var cmd = new CmdRequest();
            // The command carries SerialisedUserData, while the hash and the bytes kept as the
            // next diff base come from SerializedState.
            cmd.Init(CommandsCodes.SaveData, TokenManager.Token, 5, SharedLogic.SerialisedUserData);

            // An unchanged hash means the server already holds this state. Because _lastSendedHash
            // is zeroed at registration, the first save after a load sends unless the hash itself
            // is zero.
            if (SharedLogic.SerializesHash != _lastSendedHash)
            {
                Debug.Log("Sending save, length is " + SharedLogic.SerializedState.Length);
                var sendedData = SharedLogic.SerializedState;
                _saveInProgress = true;
                // Data and hash are captured now, so changes made while the request is in flight
                // are not marked as sent.
                var sendedHash = SharedLogic.SerializesHash;
                _network.Send(cmd, (s) =>
                {
                    _lastSendedData = sendedData;
                    _lastSendedHash = sendedHash;
                    _saveInProgress = false;
                    Debug.Log("Save done");
                }, (s) =>
                {
                     // On failure the base and hash stay as they were, so the next Save retries
                     // the upload.
                     _saveInProgress = false;
                });
            }
            else
            {
                Debug.Log("not need to send save nothing change..");
            }
        }

        /// <summary>
        /// Writes a patch from the last uploaded bytes to the current state, plus the patch's own
        /// hash and the hash of its base, replacing any earlier delta file. A failure while
        /// building the patch is logged and leaves the old file.
        /// </summary>
        private void CreateNewDelta(byte[] lastSendedData, byte[] serialisedState)
        {
            SaveDeltaStruct delta = new SaveDeltaStruct();
            var resultMemStream = new MemoryStream();
            try
            {
                BsDiff.BinaryPatchUtility.Create(lastSendedData, serialisedState, resultMemStream);
                var patch = resultMemStream.ToArray();

                delta.OwnHash = patch.ComputeHash();
                // HashAppliedTo lets a later load apply the patch only to the exact server bytes
                // it was made from.
                delta.HashAppliedTo = lastSendedData.ComputeHash();
                delta.Data = patch;
                using (var fileStream = new FileStream(_saveDeltaPath, FileMode.Create))
                {
                    Serializer.SerializeUnsafeToStream(delta, fileStream);
                }
            }
            catch (Exception e)

            {
                Debug.LogError("Failed to create locla patch to save " + e);
            }
        }

        void DeleteCurrDelta()
        {
            if (File.Exists(_saveDeltaPath))
                File.Delete(_saveDeltaPath);
        }

        /// <summary>
        /// Returns null when the file is missing or unreadable, or when its data no longer matches
        /// OwnHash.
        /// </summary>
        SaveDeltaStruct SaveDelta
        {
            get
            {
                if (!File.Exists(_saveDeltaPath))
                    return null;
                SaveDeltaStruct result = null;

                try
                {
                    result = Serializer.Deserialize<SaveDeltaStruct>(File.ReadAllBytes(_saveDeltaPath));

                    if (result.OwnHash != result.Data.ComputeHash())
                        throw new Exception("Save delta was modifed");
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    result = null;
                }

                return result;
            }
        }

        void InitializeWithSave(byte[] data)
        {
            Debug.Log("Initializing logic with save length " + data.Length);

            InfoStatus = "Initializing game from save";
            // The server bytes, not the patched ones, become the diff base, so later deltas stay
            // applicable to the server copy until a save succeeds.
            _lastSendedData = data;
            byte[] serData = data;


            var saveDelta = SaveDelta;
            // A delta made from different server bytes has a different base hash, so it is skipped
            // and the server copy is used as is.
            if (saveDelta != null && saveDelta.HashAppliedTo == data.ComputeHash())
            {
                InfoStatus = "Applying local delta";
                var newDataMemStream = new MemoryStream();

                var oldDataMemStream = new MemoryStream();
                oldDataMemStream.Write(data, 0, data.Length);
                oldDataMemStream.Position = 0;

                try
                {
                    // Apply takes a factory for the patch stream; each call returns a new stream
                    // over the same patch bytes.
                    BsDiff.BinaryPatchUtility.Apply(oldDataMemStream,
                        () =>
                        {
                            var patchStream = new MemoryStream();
                            patchStream.Write(saveDelta.Data, 0, saveDelta.Data.Length);
                            patchStream.Position = 0;
                            return patchStream;
                        },
                        newDataMemStream);
                    var resultSaveData = newDataMemStream.ToArray();
                    // A patch that applies but yields a state CheckIsCorrect rejects is dropped in
                    // favour of the server copy.
                    if (ConcreteSLCreater.CheckIsCorrect(resultSaveData))
                    {
                        serData = resultSaveData;
                        Debug.Log("Patch succesfull aplied");
                    }
                    else
                    {
                        serData = data;
                        Debug.LogError("Patch is invalid");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to apply batch " + e);
                    serData = data;
                }
            }
            else
            {
                Debug.Log("sdelta " + (saveDelta == null) + " " +
                          (saveDelta?.HashAppliedTo == data.ComputeHash()));
            }

            try
            {
                // An empty save, as returned for an account with no data, starts a fresh state.
                SharedLogic = ConcreteSLCreater.CreateNewSharedLogic(serData.Length > 0 ? serData : null);
            }
            catch (Exception e)
            {
                InfoStatus = "Initializing failed " + e.ToString().Substring(0, 10);
                // An outdated client first gets a dialog that opens the store page for its
                // edition; the generic error dialog below is shown as well.
                if (e is global::SharedLogic.ConcreteSharedLogic.src.Modules.DeprecatedClientExcepton)
                {
                    var identifier = "googleplay_url";
                    if (Constants.IsProVersion) identifier += "_pro";
                    string googleUrl = GameLocalization.Localize(identifier);
                    YesNoDialog.Show(GameLocalization.Localize("deprecated_cient_title"),
                        GameLocalization.Localize("deprecated_cient_description"),
                        GameLocalization.Localize("go_store"),
                         () => { Application.OpenURL(googleUrl); });
                }
                CanSave = false;
                // Dropping the network object stops Update from polling and reloading.
                _network = null;
                YesNoDialog.Show(GameLocalization.Localize("ERROR"),
                    e.ToString(),
                    GameLocalization.Localize("Quit"),
                    Application.Quit);
                Debug.LogException(e);
                // Rethrown after the dialogs, so IsInitialized stays false and OnSlInitialized is
                // not called.
                throw;
            }

            // CanSave turns on only after OnSlInitialized, so a Save triggered by its handlers
            // returns without writing.
            IsInitialized = true;

            OnSlInitialized();
            CanSave = true;
        }

        [ContextMenu("DeleteSave")]
        public void DeleteSave()
        {
            Debug.Log("Deleting save");
            if (UseLocalState)
            {
                DeleteLocalSave();
                Core.SceneLoader.FullReload();
                return;
            }
            // Online deletion needs a live connection to overwrite the server copy.
            if (GetConnectionState() != ConnectionState.Connected)
                return;

            // Declining leaves saving as it was, off when a check or an unfinished load turned it off.
            bool couldSave = CanSave;
            YesNoDialog.Show(GameLocalization.Localize("delete_save_title"),
                GameLocalization.Localize("delete_save_description"),
                GameLocalization.Localize("yes_button_key"), () =>
                {
                    CanSave = false; // чтобы больше не перезаписали сэйв
                    CmdRequest saveCmd = new CmdRequest();
                    // The server copy is replaced with a fresh state's user data. The token is
                    // reset and the local delta removed only after the reply, and then the app
                    // quits.
                    var newSl = ConcreteSLCreater.CreateNewSharedLogic(null);
                    newSl.UpdateSerializedState();
                    saveCmd.Init(CommandsCodes.SaveData, TokenManager.Token, 5, newSl.SerialisedUserData);
                    _network.Send(saveCmd, (t) =>
                    {
                        TokenManager.Reset();
                        DeleteCurrDelta();
                        Application.Quit();
                    }, null);
                },
                GameLocalization.Localize("no_button_key"), () => { CanSave = couldSave; });
        }

        public static StructSaveData UserSaveDataFromBytes(byte[] data)
        {
            return Serializer.Deserialize<StructSaveData>(data);
        }

        void CheckHash(byte[] bytes, Action<byte[]> callback)
        {
            Debug.Log($"check hash for data of lenght {bytes.Length}");

            // An empty reply means the account has no save yet and is passed on as is.
            if (bytes.Length == 0)
            {
                callback(bytes);
            }
            else
            {
                try
                {
                    var serverData = UserSaveDataFromBytes(bytes);
                    var dataHash = serverData.DataByteArray.ComputeHash();
                    // A DataHash that does not match the data stops the load: the callback is not
                    // run, saving stays off, and the error dialog's only button quits.
                    if (dataHash != serverData.DataHash)
                    {
                        ShowServerInteractionError();
                        Debug.Log($"Server load data hash check failed : bad hash");
                        return;
                    }
                    else
                    {
                        callback(serverData.DataByteArray);
                    }
                }
                catch (Exception ex)
                {
                    ShowServerInteractionError(ex);
                    Debug.Log($"Server load data hash check failed : {ex.Message}");
                }
            }
        }

        static void ShowServerInteractionError(Exception ex = null)
        {
            YesNoDialog.Show(GameLocalization.Localize("server_interaction_error_title"),
                GameLocalization.Localize("server_interaction_error_description") + (ex == null ? String.Empty : $"{Environment.NewLine}{ex.Message}" ),
                GameLocalization.Localize("ok_key"),
                Application.Quit);
        }
        #region SocialLogic

        /// <summary>
        /// Registers again under the social session and compares the account's stored save with the
        /// one in play, instead of loading it directly.
        /// </summary>
        public void ProceedSocialConnection()
        {
            if (UseLocalState)
                return;

            Debug.Log("Procceding social conntection in sl");
            CanSave = false;
            RegisterAndLoad(CompareVersions);

        }


        void CompareVersions(byte[] loadedData)
        {
            Debug.Log("Comparing versions");
            // Recorded so that Start re-authenticates on the next launch.
            PlayerPrefs.SetInt(IsSocialConnected, 1);

            // With no stored save for the account, the current state is kept and saving resumes,
            // so the next Save can upload it.
            if (loadedData.Length == 0)
                CanSave = true;
            else
            {
                var score1 = ConcreteSLCreater.CreateNewSharedLogic(loadedData).Get<ExperienceModule>().GetLvl();
                var score2 = SharedLogic.Get<ExperienceModule>().GetLvl();

                // Saving stays off on this branch; the last argument is true here and false on
                // sign-out.
                SaveDifferenceGP.ShowInformation(SharedLogic,
                    ConcreteSLCreater.CreateNewSharedLogic(loadedData),
                    true
                    );
            }

        }

        #endregion

        public void ProceedSocialSignOut()
        {
            if (UseLocalState)
                return;

            Debug.Log("Procceding social conntection sing out");
            // Cleared before registering, so the next launch does not re-authenticate.
            PlayerPrefs.SetInt(IsSocialConnected, 0);
            CanSave = false;
            RegisterAndLoad(CompareVersionsSignOut);

        }


        void CompareVersionsSignOut(byte[] loadedData)
        {
            Debug.Log("Comparing versions");

            if (loadedData.Length == 0)
                CanSave = true;
            else
            {
                var score1 = ConcreteSLCreater.CreateNewSharedLogic(loadedData).Get<ExperienceModule>().GetLvl();
                var score2 = SharedLogic.Get<ExperienceModule>().GetLvl();

                SaveDifferenceGP.ShowInformation(SharedLogic,
                    ConcreteSLCreater.CreateNewSharedLogic(loadedData),
                    false
                    );
            }

        }

        void OnApplicationPause(bool pause)
        {
            // Saves only when the app goes to the background, not when it resumes.
            if (!pause)
                return;
            Save();
        }

        void OnApplicationQuit()
        {
            Save();
        }

        private string _saveDeltaPath;

        /// <summary>
        /// Starts true, but RegisterAndLoad clears it before any load, so network saves wait until
        /// a load completes.
        /// </summary>
        public bool CanSave = true;
    }
}
