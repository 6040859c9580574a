// HTTP sender that SSUnityGameWebLog adds to its object. Logs go to the device plugin instead, so it
// has no members.
using UnityEngine;

namespace SSUnityGameLib {
public class SSUnityWebClient : MonoBehaviour {
} // end of class.

} // end of namespace.
