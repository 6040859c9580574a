using System.IO;

using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

using Newtonsoft.Json.Linq;

public class SSUnityGameSettings : ScriptableObject
{
	const string SSUnityGameSettingsAssetName = "UnityGameSettings";
	const string SSUnityGameSettingsPath = "Game/Plugins";
	const string SSUnityGameSettingsAssetExtension = ".asset";
	
	static private SSUnityGameSettings instance;
	
	public static SSUnityGameSettings Instance
	{
		get
		{
			if (instance == null)
			{
				string pathOfResourcesFolder = Path.Combine("Assets", SSUnityGameSettingsPath);
				string filePath = Path.Combine(pathOfResourcesFolder, SSUnityGameSettingsAssetName + SSUnityGameSettingsAssetExtension);

			}
			return instance;
		}
	}

	[SerializeField]
	private string androidCmsId = string.Empty;
	[SerializeField]
	private string androidAppId = string.Empty;
	[SerializeField]
	private string androidUrlScheme = string.Empty;

	[SerializeField]
	private string iosCmsId = string.Empty;
	[SerializeField]
	private string iosAppId = string.Empty;
	[SerializeField]
	private string iosUrlScheme = string.Empty;

	public string AndroidCmsId { get { return androidCmsId; } set { androidCmsId = value; DirtyEditor(); } }
	public string AndroidAppId { get { return androidAppId; } set { androidAppId = value; DirtyEditor(); } }
	public string AndroidUrlScheme { get { return androidUrlScheme; } set { androidUrlScheme = value; DirtyEditor(); } }
		
	public string IosCmsId { get { return iosCmsId; } set { iosCmsId= value; DirtyEditor(); } }
	public string IosAppId { get { return iosAppId; } set { iosAppId= value; DirtyEditor(); } }
	public string IosUrlScheme { get { return iosUrlScheme; } set { iosUrlScheme= value; DirtyEditor(); } }

	static private void DirtyEditor()
	{
	#if UNITY_EDITOR
		EditorUtility.SetDirty(Instance);
	#endif
	}
}
