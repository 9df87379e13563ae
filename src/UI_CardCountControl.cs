/*
 * Shows a card count by marking the first Count slots as holding a card and the rest as empty.
 */
using UnityEngine;
using System.Collections.Generic;
public class UI_CardCountControl : MonoBehaviour
{

    public List<UI_CardCountItem> CardCountList;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetCardCount(int Count)
    {
        for (int i = 0; i < CardCountList.Count; i++)
        {
            // With five slots and Count 3, indices 0–2 are filled and 3–4 are empty.
            if (i <= Count -1)
            {
                CardCountList[i].HasCard();
            }
            else
            {
                CardCountList[i].NoCard();
            }
        }

    }
}
