using UnityEngine;

/// <summary>
/// Destroys its object DestroyTime seconds after Start.
/// </summary>
public class DestroyMySelf : MonoBehaviour {
    public float DestroyTime;

	// Use this for initialization
	void Start () {
        Invoke("_Destroy", DestroyTime);
    }

    void _Destroy()
    {
        Destroy(gameObject);
    }
    // Update is called once per frame
    void Update () {
	
	}
}
