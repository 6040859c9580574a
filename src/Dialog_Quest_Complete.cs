/*
 * Shows a quest-completion dialog: Start sets the localized title, and SetData fills in the
 * quest's icon and a message built from its localized title.
 */
using UnityEngine;
using Melsanor;

public class Dialog_Quest_Complete : MonoBehaviour
{
	void Start()
	{
		transform.Find("Title").GetComponent<UILabel>().text = StringTable.Get("str.title.quest.complete");
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetData(Protocol.MsgQuest quest)
	{
		transform.Find("Icon").GetComponent<UISprite>().spriteName = quest.icon;
		transform.Find("Msg").GetComponent<UILabel>().text = string.Format(StringTable.Get("str.msg.quest.complete"), StringTable.Get(quest.title));
	}
}
