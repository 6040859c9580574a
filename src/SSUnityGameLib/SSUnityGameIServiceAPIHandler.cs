/*
 * A handler class must implement all thirteen methods. Each one takes isSucc first, followed by
 * what its call returns: a string res, a counter key and count, an event id and count, or an isNew
 * flag.
 */
namespace SSUnityGameLib {

// Receives the results that SSUnityGameIServiceAPI gets back from the service.
public interface SSUnityGameIServiceAPIHandler
{
	void OnPlayerRegisterToRealm(bool isSucc, bool isNew);
	void OnPlayerGetMetaByKey(bool isSucc, string res);
	void OnPlayerSetMetaByKey(bool isSucc);
	void OnPlayerSetMetaExtensionByKey(bool isSucc, string res, string tag);
	void OnPlayerClearMetaByKey(bool isSucc, string tag);
	void OnCounter(bool isSucc, string key, int count);
	void OnPlayerRegisterToKakao(bool isSucc, bool isNew);
	void OnPlayerGetMetaByKakaoId(bool isSucc, string res, string tag);
	void OnSendPaymentToKakao(bool isSucc);
	void OnPlayerRegisterToFacebook(bool isSucc, bool isNew);
	void OnPlayerGetMetaByFacebookId(bool isSucc, string res, string tag);
	void OnEventList(bool isSucc, string res);
	void OnEventApply(bool isSucc, int eventId, int count);
}

} // end of namespace.
