/*
 * Wraps an InputField. The name property returns its current text, the clear button empties it and
 * raises OnClear, and the determine button raises OnDetermine. Both events start with an empty
 * handler, so raising them with no subscribers does not throw. The change and end-edit handlers
 * only log the text.
 */
using UnityEngine;
using UnityEngine.UI;


public class Name : MonoBehaviour
{

    /// <summary>任意の名前推移した際のハンドラ型</summary>
    public delegate void ClearEvent();

    /// <summary>任意の名前推移した際のハンドラ</summary>
    public event ClearEvent OnClear = () => { };

    /// <summary>任意の名前推移した際のハンドラ型</summary>
    public delegate void DetermineEvent();

    /// <summary>任意の名前推移した際のハンドラ</summary>
    public event DetermineEvent OnDetermine = () => { };

    // 入力フォーム
    [SerializeField]
    InputField m_InputField;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void OnTextChanged()
    {
        Debug.Log("change " + m_InputField.text);

    }

    public void OnEndEdit()
    {
        Debug.Log("end " + m_InputField.text);

    }


    public string name
    {
        get
        {
            return m_InputField.text;
        }
    }

    public void OnClickClearText()
    {
        m_InputField.text = string.Empty;
        Debug.Log("clear");
        this.OnClear();

    }


    public void OnClickDetermineText()
    {
        Debug.Log("determine " + m_InputField.text);
        this.OnDetermine();
    }

}
