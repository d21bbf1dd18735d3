/*
 * Caches the TalkManager from a linked object at Start; a click only logs this object's name.
 */
using UnityEngine;
using Maiden;
using Maiden.Status;

public class ButtonHandler : MonoBehaviour {
    public GameObject objTalkManager;

    public TalkManager manager;
    public string ButtonID;

    void Start() {
        manager = objTalkManager.GetComponent<TalkManager>();
    }

    void Update() {
    }

    public void OnClick() {
        Debug.Log(transform.name+"Click");
    }
}
