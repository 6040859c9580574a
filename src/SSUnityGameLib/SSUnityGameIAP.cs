/*
 * Keeps a catalogue of in-app products keyed by product id and, on Android, forwards store
 * requests to static methods of a Java plugin class. Awake hands this GameObject's name to the
 * plugin's listener setter. Product details and purchase outcomes then arrive as JSON strings at
 * OnProductInfoResult and OnPurchaseProductResult, which update or read the shared
 * mProductInfoMap. A purchase result reaches SetOnPurchaseProductResult only for ids already in
 * the map, whether added through AddProductInfo or OnProductInfoResult; results for other ids are
 * only logged. Outside Android and iPhone, PurchaseItem answers at once with a failed result.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SSUnityGameLib {
public class SSUnityGameIAP : SSUnitySingleton<SSUnityGameIAP>
{
    /// <summary>
    /// Only the first ProductInfo registered for an id is kept, and a later call with the same
    /// productId is ignored rather than replacing it, so change fields on the stored object
    /// instead. A null productId makes the dictionary lookup throw.
    /// </summary>
    public void AddProductInfo(ProductInfo pi) {
        if (!mProductInfoMap.ContainsKey(pi.productId)) {
            mProductInfoMap.Add(pi.productId, pi);
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {

        } else if (Application.platform == RuntimePlatform.Android) {
        }

    }

    /// <summary>
    /// Requests details for every id currently in the map. On Android the keys go out as one JSON
    /// array, so ids a and b become ["a","b"].
    /// </summary>
    public void RequestAllProductInfos() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {

        } else if (Application.platform == RuntimePlatform.Android) {
            RequestProductInfos(new List<string>(mProductInfoMap.Keys));
        }
    }

    /// <summary>
    /// On Android this returns the plugin's stored validation JSON, and on every other platform it
    /// returns an empty string.
    /// </summary>
    public string GetLatestPurchaseReceipt() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
    
        } else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP")) {
                return pluginClass.CallStatic<string>("getLatestPurchaseValidationJson");
            }
        }
        return "";
    }
    /// <summary>
    /// Signatures of the two public callback fields below: the restore callback takes a list of
    /// ids, and the purchase callback takes the matching catalogue entry.
    /// </summary>
    public delegate void deleOnRestoreProductResult(List<string> ids, PurchaseType type);
    public delegate void deleOnPurchaseProductResult(ProductInfo pi, PurchaseType type);

    /// <summary>
    /// PurchaseItem passes this value to the plugin as an int, so ItemTypeConsumable is sent as 1.
    /// </summary>
    public enum ItemType {
        ItemTypeNone                = 0,
        ItemTypeConsumable          = 1,
        ItemTypeNonConsumable       = 2
    }

    /// <summary>
    /// OnPurchaseProductResult casts the JSON purchaseType integer straight to this enum, so 3
    /// arrives as PurchaseTypeFailed. An integer outside the list is still cast without error.
    /// </summary>
    public enum PurchaseType {
        PurchaseTypeNone            = 0,
        PurchaseTypePurchased       = 1,
        PurchaseTypeRestored        = 2,
        PurchaseTypeFailed          = 3,
        PurchaseTypeFailedByHack    = 4
    }
    
    /// <summary>
    /// One catalogue entry. The price fields stay strings exactly as received, and ToString leaves
    /// out itemType and available.
    /// </summary>
    public class ProductInfo {
        public string productId         = null;
        public string title             = null;
        public string readablePrice     = null;
        public string valuePrice        = null;
        public string currencyCode      = null;
        public string countryCode       = null;
        public ItemType itemType        = ItemType.ItemTypeNone;
        public bool available           = false;

        public override string ToString() {
            return String.Format("[ProductInfo] productId:{0}, title:{1}, readablePrice:{2}, valuePrice:{3}, currencyCode:{4}, countryCode:{5}", 
                                    productId, title, readablePrice, valuePrice, currencyCode, countryCode);
        }
    }

    // get detail with product Id
    public ProductInfo GetProductInfo(string productId) {
        // An id that is not in the map is logged and yields null. The non-device path of
        // PurchaseItem passes that null on to the callback.
        ProductInfo pi = null;
        if (mProductInfoMap.TryGetValue(productId, out pi)) {
            return pi;
        }

        // logging
        Debug.Log (String.Format ("unknown inapp id : {0}" , productId));
        return null;
    }

    /// <summary>
    /// Merges one product's details into the map and creates an entry for an id not seen before.
    /// Existing entries have these five fields overwritten, while itemType and available are left
    /// as they were. Only JsonReaderException from malformed JSON is swallowed; any other exception
    /// propagates.
    /// </summary>
    public void OnProductInfoResult(string json) {
        try {
            JObject jb = JObject.Parse(json);
            string productId = jb["productId"].Value<string>();

            ProductInfo pi = null;
            if (mProductInfoMap.TryGetValue(productId, out pi) == false) {
                pi = new ProductInfo();
                pi.productId = productId;
                mProductInfoMap.Add(productId, pi);
            }

            pi.title = jb["title"].Value<string>();
            pi.readablePrice = jb["readablePrice"].Value<string>();
            pi.valuePrice = jb["valuePrice"].Value<string>();
            pi.currencyCode = jb["currencyCode"].Value<string>();
            pi.countryCode = jb["countryCode"].Value<string>();

            Debug.Log(pi.ToString());
        } catch(JsonReaderException) {
        }
    }

    /// <summary>
    /// The shared catalogue that every method here reads or writes, keyed by product id.
    /// </summary>
    Dictionary<string, ProductInfo> mProductInfoMap = new Dictionary<string, ProductInfo> ();

    /// <summary>
    /// If the id is known and a callback is set, the stored ProductInfo is passed along with the
    /// cast purchaseType. For example, {"productId":"a","purchaseType":1} reports
    /// PurchaseTypePurchased for entry a.
    /// </summary>
    public void OnPurchaseProductResult(string json) {
        try {
            JObject jb = JObject.Parse(json);
            string productId = jb["productId"].Value<string>();
            int purchaseType = jb["purchaseType"].Value<int>();

            ProductInfo pi = null;
            if (mProductInfoMap.TryGetValue(productId, out pi)) {
                if (SetOnPurchaseProductResult != null) {
                    SetOnPurchaseProductResult((ProductInfo)pi, (PurchaseType)purchaseType);
                }
            } else {
                Debug.Log(String.Format("Unknown ProductInfo:{0}", productId));
            }
            
        } catch (JsonReaderException) {
        }
    }

    /// <summary>
    /// Public delegate fields set by callers. A plain assignment replaces any earlier handler, and
    /// null means results are dropped.
    /// </summary>
    public deleOnRestoreProductResult SetOnRestoreProductResult;
    public deleOnPurchaseProductResult SetOnPurchaseProductResult;
    public void OnRestoreProductCompleted() {

    }


    /// <summary>
    /// The name is captured as a string at this point, so renaming the GameObject afterwards is not
    /// seen by the plugin.
    /// </summary>
    void Awake() {
        SetUnityListener(this.gameObject);
    }

    /// <summary>
    /// Serializes the id list with Json.NET and passes the resulting text as the single argument of
    /// requestProducts.
    /// </summary>
    public void RequestProductInfos(List<string> keys) {
        string json = JsonConvert.SerializeObject(keys);
        if (Application.platform == RuntimePlatform.IPhonePlayer) {

        } else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP")) {
                pluginClass.CallStatic("requestProducts", new object[]{json});
            }
        }
    }

    /// <summary>
    /// The shared instance comes from a static call on a different Java class from the one the
    /// request methods use.
    /// </summary>
    AndroidJavaObject getAndroidInstance() {
        using (var pluginClass = new AndroidJavaClass("kr.co.zaldevik.ssgamelib.unity.SSUnityGameIAP"))
        {
            return pluginClass.CallStatic<AndroidJavaObject>("sharedInstance");
        }
    }

    void SetUnityListener(GameObject go) {
        string goName = go.name;
        if (Application.platform == RuntimePlatform.IPhonePlayer) {

        } else if (Application.platform == RuntimePlatform.Android) {
            getAndroidInstance().Call("setUnityListener",new object[]{goName});
        }
    }

    /// <summary>
    /// On Android the item type is sent as its int value alongside the id, title and price strings.
    /// </summary>
    public void PurchaseItem(string productId, string title, string price, ItemType itemType) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {

        } else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP")) {
                bool success = pluginClass.CallStatic<bool>("purchaseItemInternal", new object[]{productId, title, price, (int)itemType});
            }
        }
        else {// Unity Editor Test
            
            // Outside the devices there is no store to pay, so the purchase answers at once as not
            // paid. pi is null when the id was never added.
            Debug.Log(string.Format("SSUnityGameLocalPush.PurchaseItem({0},{1},{2},{3}", productId, title, price, itemType));

            ProductInfo pi = GetProductInfo (productId);
            if (SetOnPurchaseProductResult != null) {
                SetOnPurchaseProductResult ((ProductInfo)pi, PurchaseType.PurchaseTypeFailed);
            }
        }
    }

    /// <summary>
    /// Android asks the plugin to restore non-consumable items; other players outside iPhone only
    /// write a log line.
    /// </summary>
    public void RestoreNonConsumableItems() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {

        }else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP")) {
                pluginClass.CallStatic("restoreNonConsumableItems");
            }
        }
        else {// Unity Editor Test
            Debug.Log(string.Format("SSUnityGameLocalPush.RestoreNonConsumableItems()"));
        }
    }

    /// <summary>
    /// Works the same way as RestoreNonConsumableItems, but for consumable items.
    /// </summary>
    public void RestoreConsumableItems() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            
        }
        else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP")) {
                pluginClass.CallStatic("restoreConsumableItems");
            }
        }
        else {// Unity Editor Test
            Debug.Log(string.Format("SSUnityGameLocalPush.RestoreConsumableItems()"));
        }
    }
    
    /// <summary>
    /// Tells the plugin on Android to drop its stored validation JSON. The return value is an empty
    /// string on every path.
    /// </summary>
    public string ClearLatestPurchaseReceipt() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {

        } else if (Application.platform == RuntimePlatform.Android) {
            using (var pluginClass = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP")) {
                pluginClass.CallStatic("clearLatestPurchaseValidationJson");
            }
        }
        return "";
    }
}

}
