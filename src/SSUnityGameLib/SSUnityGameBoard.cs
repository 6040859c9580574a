// Community board. Nothing in the game opens it, so only the close callback the game sets is kept;
// no board is shown on any platform.
using UnityEngine;

namespace SSUnityGameLib {
public class SSUnityGameBoard : SSUnitySingleton<SSUnityGameBoard> {

public delegate void deleOnClosed();
public deleOnClosed SetOnClosed;

} // end of class.

} // end of namespace.
