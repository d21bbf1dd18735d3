/*
 * Name edit screen. It shows the saved user name in both the input field and a text label, and
 * mirrors the input into the label while typing and when editing ends. On save, it writes the
 * input to the character's user_name and saves it.
 */
using UnityEngine;
using UnityEngine.UI;
using Maiden;

public class UserName : MonoBehaviour
{
    public GameObject objValueInput;
    public GameObject objValueText;
    InputField valueInput;
    Text valueText;
    // Use this for initialization
    void Start()
    {
        valueInput = objValueInput.GetComponent<InputField>();
        valueText = objValueText.GetComponent<Text>();
        string name = Maiden.Status.Master.Character.LoadDefault().user_name;
        valueText.text = name;
        valueInput.text = name;
    }

    // Update is called once per frame
    void Update()
    {
    }

    //入力が変わるたびに行われる
    public void OnValueChanged()
    {
        valueText.text = valueInput.text;
    }
    //入力が終了したら行われる
    public void OnEndEdit()
    {
        valueText.text = valueInput.text;
    }

    public void onClickSaveButton(){
        Maiden.Status.Master.Character.LoadDefault().user_name = valueInput.text;
        Maiden.Status.Master.Character.SaveDefault();
    }
}
