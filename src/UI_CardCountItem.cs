/*
 * Switches one slot between its has-card and no-card objects, keeping one shown; slots start
 * filled.
 */
using UnityEngine;

public class UI_CardCountItem : MonoBehaviour
{

    public GameObject _hasCard_obj;
    public GameObject _noCard_obj;
    // Use this for initialization
    void Start()
    {
        HasCard();
    }

    public void HasCard()
    {
        _hasCard_obj.SetActive(true);
        _noCard_obj.SetActive(false);
    }
    public void NoCard()
    {
        _hasCard_obj.SetActive(false);
        _noCard_obj.SetActive(true);
    }
}
