// Stand-in for the web-log client, the HTTP sender that SSUnityGameWebLog adds to its object: the web-log
// service is not rebuilt, so nothing is sent from here (SSUnityGameWebLog hands its logs to the device
// plugin), and it has no members.
using UnityEngine;

namespace SSUnityGameLib {
public class SSUnityWebClient : MonoBehaviour {
} // end of class.

} // end of namespace.
