/*
 * Runs a four-page tutorial dialog. MoveLeft and MoveRight keep the page index within 0–3, then
 * slide the page container with iTween and update the "n/4" label and the arrows. The left arrow
 * is hidden on the first page and the right arrow on the last. Closing destroys the dialog's
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
public class Tutorial : MonoBehaviour
{

    private const int movePageValue = 84;
    private const int pageMax = 4;

    public GameObject objPageParent;
    public GameObject objPageText;
    public GameObject objRightArrow;
    public GameObject objLeftArrow;

    private Vector3 basePos;
    private int selectPageNo;


    // Use this for initialization
    void Start()
    {
        selectPageNo = 0;
        // Page offsets are measured from this starting position, so it must be read before any
        // move.
        basePos = objPageParent.transform.position;
        DrawArrow();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void MoveLeft()
    {
        if (0 < selectPageNo)
        {
            selectPageNo--;
            MovePage();
            DrawPageText();
        }
    }

    public void MoveRight()
    {
        if (selectPageNo < (pageMax - 1))
        {
            selectPageNo++;
            MovePage();
            DrawPageText();
        }
    }

    private void MovePage()
    {
        DrawArrow();
        var tmpPos = basePos;
        // Example: page index 2 places the container 168 units left of its start, reached over 1
        // second.
        tmpPos.x = basePos.x - movePageValue * selectPageNo;
        iTween.MoveTo(objPageParent, tmpPos, 1f);
    }

    private void DrawPageText()
    {
        // Shows a one-based page number, so index 0 appears as "1/4".
        objPageText.GetComponent<Text>().text = (selectPageNo + 1) + "/" + pageMax;
    }

    private void DrawArrow()
    {
        if (0 < selectPageNo)
        {
            objLeftArrow.SetActive(true);
        }
        else
        {
            objLeftArrow.SetActive(false);
        }

        if (selectPageNo < (pageMax - 1))
        {
            objRightArrow.SetActive(true);
        }
        else
        {
            objRightArrow.SetActive(false);
        }
    }


    public void OnClickCloseButton()
    {
        Destroy(gameObject);
    }

    public void OnClickQuest()
    {
        GameManager.thisInstance.ChangeScene("Scene_Load");
    }
}
