/*
 * Forwards player account, metadata, counter, event and payment requests to static methods of one
 * Java class on Android, and turns the JSON or text results that come back into calls on a single
 * handler object. Awake passes this GameObject's name to the Java instance's listener setter.
 * Every On... method returns without doing anything while mHandler is null, so SetHandler has to
 * come before results are expected. On any platform other than Android, the registration calls
 * answer the handler at once, and the getters return fixed values.
 */
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SSUnityGameLib {
public class SSUnityGameIServiceAPI : SSUnitySingleton<SSUnityGameIServiceAPI>
{
    /// <summary>
    /// The fully qualified Java class name used for every static call and for looking up the shared
    /// instance.
    /// </summary>
    static string CLASS_NAME = "kr.co.zaldevik.ssgamelib.unity.SSUnityGameIServiceAPI";
    
    void Awake() {
        SetUnityListener(this.gameObject);
    }

    /// <summary>
    /// The single receiver of all results. SetHandler replaces it, and setting it to null silences
    /// every On... method.
    /// </summary>
    SSUnityGameIServiceAPIHandler mHandler = null;
    public void SetHandler(SSUnityGameIServiceAPIHandler handler) {
        mHandler = handler;
    }

    /// <summary>
    /// Expects a JSON object with boolean isSucc and isNew fields. Malformed JSON is not caught
    /// here, so the exception from JObject.Parse propagates to the caller.
    /// </summary>
    public void OnPlayerRegisterToRealm(string json) {
        if (mHandler == null) {
            return;
        }

        JObject jb = JObject.Parse(json);
        mHandler.OnPlayerRegisterToRealm(jb["isSucc"].Value<bool>(), jb["isNew"].Value<bool>());
    }

    /// <summary>
    /// Reads isSucc and the meta string. meta is handed on as raw text and is not parsed any
    /// further.
    /// </summary>
    public void OnPlayerGetMetaByKey(string json) {
        if (mHandler == null) {
            return;
        }

        JObject jb = JObject.Parse(json);
        mHandler.OnPlayerGetMetaByKey(jb["isSucc"].Value<bool>(), jb["meta"].Value<string>());
    }
    
    /// <summary>
    /// The argument is plain text, not JSON. Only the exact string True counts as success, so true
    /// or TRUE becomes false, and a null argument throws.
    /// </summary>
    public void OnPlayerSetMetaByKey(string b) {
        if (mHandler == null) {
            return;
        }

        mHandler.OnPlayerSetMetaByKey(b.Equals("True") ? true : false);
    }

    /// <summary>
    /// Has the same shape as OnPlayerGetMetaByKey, plus a tag field that is passed through
    /// unchanged.
    /// </summary>
    public void OnPlayerSetMetaExtensionByKey(string json) {
        if (mHandler == null) {
            return;
        }

        JObject jb = JObject.Parse(json);
        mHandler.OnPlayerSetMetaExtensionByKey(jb["isSucc"].Value<bool>(), jb["meta"].Value<string>(), jb["tag"].Value<string>());
    }
    
    /// <summary>
    /// This result carries only isSucc and tag, with no meta field.
    /// </summary>
    public void OnPlayerClearMetaByKey(string json) {
        if (mHandler == null) {
            return;
        }
        
        JObject jb = JObject.Parse(json);
        mHandler.OnPlayerClearMetaByKey(jb["isSucc"].Value<bool>(), jb["tag"].Value<string>());
    }

    /// <summary>
    /// count is read as an int. For example, {"isSucc":true,"key":"k","count":3} leads to
    /// OnCounter(true, "k", 3).
    /// </summary>
    public void OnCounter(string json) {
        if (mHandler == null) {
            return;
        }

        JObject jb = JObject.Parse(json);
        mHandler.OnCounter(jb["isSucc"].Value<bool>(), jb["key"].Value<string> (), jb["count"].Value<int>());
    }

    /// <summary>
    /// Uses the same isSucc and isNew shape as OnPlayerRegisterToRealm.
    /// </summary>
    public void OnPlayerRegisterToKakao(string json) {
        if (mHandler == null) {
            return;
        }

        JObject jb = JObject.Parse(json);
        mHandler.OnPlayerRegisterToKakao(jb["isSucc"].Value<bool>(), jb["isNew"].Value<bool>());
    }

    /// <summary>
    /// Passes isSucc, meta and tag on, as OnPlayerSetMetaExtensionByKey does.
    /// </summary>
    public void OnPlayerGetMetaByKakaoId(string json) {
        if (mHandler == null) {
            return;
        }
        JObject jb = JObject.Parse(json);
        mHandler.OnPlayerGetMetaByKakaoId(jb["isSucc"].Value<bool>(), jb["meta"].Value<string>(), jb["tag"].Value<string>());
    }

    /// <summary>
    /// Plain text result, like OnPlayerSetMetaByKey: only the exact string True means success.
    /// </summary>
    public void OnSendPaymentToKakao(string b) {
        if (mHandler == null) {
            return;
        }

        mHandler.OnSendPaymentToKakao(b.Equals("True") ? true : false);
    }

    /// <summary>
    /// Uses the same isSucc and isNew shape as OnPlayerRegisterToRealm.
    /// </summary>
    public void OnPlayerRegisterToFacebook(string json) {
        if (mHandler == null) {
            return;
        }

        JObject jb = JObject.Parse(json);
        mHandler.OnPlayerRegisterToFacebook(jb["isSucc"].Value<bool>(), jb["isNew"].Value<bool>());
    }

    public void OnPlayerGetMetaByFacebookId(string json) {
        if (mHandler == null) {
            return;
        }

        JObject jb = JObject.Parse(json);
        mHandler.OnPlayerGetMetaByFacebookId(jb["isSucc"].Value<bool>(), jb["meta"].Value<string>(), jb["tag"].Value<string>());
    }

    /// <summary>
    /// meta holds the event list as an unparsed string for the handler to read.
    /// </summary>
    public void OnEventList(string json) {
        if (mHandler == null) {
            return;
        }

        JObject jb = JObject.Parse(json);
        mHandler.OnEventList(jb["isSucc"].Value<bool>(), jb["meta"].Value<string>());
    }

    /// <summary>
    /// Both eventId and count are read as ints before the handler is called.
    /// </summary>
    public void OnEventApply(string json) {
        if (mHandler == null) {
            return;
        }

        JObject jb = JObject.Parse(json);
        mHandler.OnEventApply(jb["isSucc"].Value<bool>(), jb["eventId"].Value<int>(), jb["count"].Value<int>());
    }

	//---------------------------------------------------------------------------

    AndroidJavaObject getAndroidInstance() {
        // Each call looks up the shared instance afresh through the static sharedInstance method.
        using (var pluginClass = new AndroidJavaClass(CLASS_NAME))
        {
            return pluginClass.CallStatic<AndroidJavaObject>("sharedInstance");
        }
    }

    /// <summary>
    /// Only the name string crosses to Java, and the instance obtained here is disposed once the
    /// call returns.
    /// </summary>
    void SetUnityListener(GameObject go) {
        string goName = go.name;
        if (Application.platform == RuntimePlatform.IPhonePlayer) {

        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (AndroidJavaObject instance = getAndroidInstance()) {
                instance.Call("setUnityListener", new object[]{goName});
            }
        }
    }

    /// <summary>
    /// On Android the four values go straight to the plugin and the method returns. On any other
    /// platform they are kept in the mTest fields below instead.
    /// </summary>
    public void SetPlayer(string realm, string privateKey, string publicKey, string name) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("setPlayer", new object[]{realm, privateKey, publicKey, name});
            }
            return;
        }
        mTestPrivateKey = privateKey;
        mTestPublicKey = publicKey;
        mTestRealm = realm;
        mTestName = name;
    }
    /// <summary>
    /// Local copies of the player settings, overwritten by SetPlayer on every platform other than
    /// Android.
    /// </summary>
    private string mTestPrivateKey = "testkey-private";
    private string mTestPublicKey = "testkey-public";
    private string mTestRealm = string.Empty;
    private string mTestName = "testuser";
    
    /// <summary>
    /// Off Android the handler is told at once of a successful registration that is not new. This
    /// path calls mHandler without checking it, so SetHandler must have been called beforehand.
    /// </summary>
    public void PlayerRegisterToRealm(string realm) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("playerRegisterToRealm", new object[]{realm});
            }
            return;
        }
        mHandler.OnPlayerRegisterToRealm(true, false);
    }

    /// <summary>
    /// Follows the same pattern: Android forwards the four strings, and any other platform reports
    /// success with isNew false straight to mHandler.
    /// </summary>
    public void PlayerRegisterToFacebook(string realm, string userId, string accToken, string clientId) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("playerRegisterToFacebook", new object[]{realm, userId, accToken, clientId});
            }
            return;
        }
        mHandler.OnPlayerRegisterToFacebook(true, false);
    }
    
    /// <summary>
    /// Follows the same pattern as PlayerRegisterToFacebook, with sdkVer added as a fifth string.
    /// </summary>
    public void PlayerRegisterToKakao(string realm, string userId, string accToken, string clientId, string sdkVer) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("playerRegisterToKakao", new object[]{realm, userId, accToken, clientId, sdkVer});
            }
            return;
        }
        mHandler.OnPlayerRegisterToKakao(true, false);
    }

    /// <summary>
    /// Only Android sends anything. On other platforms nothing happens, and this method gives the
    /// handler no result.
    /// </summary>
    public void PlayerGetMetaByKey(string key) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("playerGetMetaByKey", new object[]{key});
            }
        }
        else { // unity编辑器
        }
    }
    
    public void PlayerGetMetaByFacebookId(string userId, string clientId, string key, string tag) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("playerGetMetaByFacebookId", new object[]{userId, clientId, key, tag});
            }
        }
        else { // unity编辑器
        }
    }

    public void PlayerGetMetaByKakaoId(string userId, string clientId, string key, string tag) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("playerGetMetaByKakaoId", new object[]{userId, clientId, key, tag});
            }
        }
        else { // unity编辑器
        }
    }
    
    /// <summary>
    /// Both strings go to the plugin as they are. Outside Android the call does nothing.
    /// </summary>
    public void PlayerSetMetaByKey(string key, string val) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("playerSetMetaByKey", new object[]{key, val});
            }
        }
        else { // unity編輯器
            
        }
    }
    
    /// <summary>
    /// All five strings go to the plugin in this order, and oper is passed through unchanged.
    /// </summary>
    public void PlayerSetMetaExtensionByKey(string key, string val, string tag, string getKey, string oper) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("playerSetMetaExtensionByKey", new object[]{key, val, tag, getKey, oper});
            }
        }
        else {
            
        }
    }
   
    public void PlayerClearMetaByKey(string key, string tag) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("playerClearMetaByKey", new object[]{key, tag});
            }
        }
        else { // unity编辑器
            
        }
    }

    /// <summary>
    /// A synchronous read from the plugin on Android. Other platforms get an empty string.
    /// </summary>
    public string PlayerGetLocalMetaByKey(string key) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                return pluginClass.CallStatic<string>("playerGetLocalMetaByKey", new object[]{key});
            }
        }
        return "";
    }

    /// <summary>
    /// Android only. The call returns nothing and gives the handler no result.
    /// </summary>
    public void ClearLocalMeta() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("clearLocalMeta");
            }
        }
        else { // unity编辑器
        }
        
    }

    public void PlayerLogout() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("playerLogout");
            }
        }
        else { 
            
        }   
    }
    
    /// <summary>
    /// Platforms other than Android get the fixed name test-player.
    /// </summary>
    public string GetPlayerName() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {

        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                return pluginClass.CallStatic<string>("getPlayerName");
            }
        }
        return "test-player";
    }

    
    /// <summary>
    /// Platforms other than Android always report that the player is logged in.
    /// </summary>
    public bool IsLoggedIn() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                return pluginClass.CallStatic<bool>("isLoggedIn");
            }
        }
        return true;
    }

    /// <summary>
    /// eventId is passed as a Java int. Outside Android the call does nothing.
    /// </summary>
    public void EventApply(int eventId) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("eventApply", new object[]{eventId});
            }
        }
        else { 
        }
    }
    
    /// <summary>
    /// The key is sent with update as a Java boolean.
    /// </summary>
    public void Counter(string key, bool update) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("counter", new object[]{key, update});
            }
        }
        else { 
        }
    }

    /// <summary>
    /// showAll goes to the plugin as a Java boolean. Outside Android the call does nothing.
    /// </summary>
    public void EventList(bool showAll) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("eventList", new object[]{showAll});
            }
        }
        else { // unity编辑器
        }
        
    }

    
    /// <summary>
    /// The seven strings go to the plugin in this order, so every argument must keep its position.
    /// The price is sent as text, not as a number.
    /// </summary>
    public void SendPaymentToKakao(string userId, string clientId, string platform, string os, string price, string currency, string contryIso) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {

        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass(CLASS_NAME)) {
                pluginClass.CallStatic("sendPaymentToKakao", new object[]{userId, clientId, platform, os, price, currency, contryIso});
            }
        }
        else { // unity 编辑器
        }
    }
}

}
