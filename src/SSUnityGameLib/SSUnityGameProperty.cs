/*
 * Wraps PlayerPrefs for typed settings, and every setter writes to disk at once instead of waiting
 * for the app to quit.
 */
using UnityEngine;
using UnityEngine.UI;
using SSUnityGameLib;


namespace SSUnityGameLib {
public class SSUnityGameProperty : SSUnitySingleton<SSUnityGameProperty> {

public bool GetBool(string k, bool defVal)
{
	int iDef = (defVal ? 1 : 0);
	int iVal = PlayerPrefs.GetInt(k, iDef);
	// Only a stored 1 reads as true; any other stored int, such as 2, reads as false.
	return (iVal == 1 ? true : false);
}

public void SetBool(string k, bool val)
{
	PlayerPrefs.SetInt(k, val ? 1 : 0);
	PlayerPrefs.Save();
}

public int GetInt(string k, int defVal)
{
	return PlayerPrefs.GetInt(k, defVal);
}

public void SetInt(string k, int val)
{
	PlayerPrefs.SetInt(k, val);
	PlayerPrefs.Save();
}

public float GetFloat(string k, float defVal)
{
	return PlayerPrefs.GetFloat(k, defVal);
}

public void SetFloat(string k, float val)
{
	PlayerPrefs.SetFloat(k, val);
	PlayerPrefs.Save();
}

public double GetDouble(string k, double defVal)
{
	// Doubles are stored as floats, so only about seven significant digits survive: 0.1 comes back
	// as 0.100000001490116.
	return PlayerPrefs.GetFloat(k, (float)defVal);
}

public void SetDouble(string k, double val)
{
	PlayerPrefs.SetFloat(k, (float)val);
	PlayerPrefs.Save();
}

public string GetString(string k, string defVal)
{
	return PlayerPrefs.GetString(k, defVal);
}

public void SetString(string k, string val)
{
	PlayerPrefs.SetString(k, val);
	PlayerPrefs.Save();
}

public void Delete(string k)
{
	PlayerPrefs.DeleteKey(k);
	PlayerPrefs.Save();
}

} // end of class.

} // end of namespace.
