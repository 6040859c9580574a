// Stand-in for the game's community board wrapper: the board service is not rebuilt, so there is nothing to
// show and no board opens on any platform. Nothing in the game opens it; only the close callback the game
// sets (SetOnClosed) is kept.
using UnityEngine;

namespace SSUnityGameLib {
public class SSUnityGameBoard : SSUnitySingleton<SSUnityGameBoard> {

public delegate void deleOnClosed();
public deleOnClosed SetOnClosed;

} // end of class.

} // end of namespace.
