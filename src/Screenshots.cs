using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In the editor only, saves a PNG of the game view each time O is pressed, named from the product
/// name, screen size and a counter.
/// </summary>
public class Screenshots : MonoBehaviour
{
    int scr_i = 0;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.isEditor && Input.GetKeyDown(KeyCode.O))
        {
            StartCoroutine(CaptureScreen());
        }
    }

    IEnumerator CaptureScreen()
    {
        // Waiting for the end of the frame lets rendering finish before the capture.
        yield return new WaitForEndOfFrame();

        string str = Application.productName;
        string scr_size = Screen.width.ToString() + "x" + Screen.height.ToString();

        str += "_";
        str += scr_size;
        str += "_";
        str += scr_i.ToString();
        str += "_";
        str += ".png";

        Application.CaptureScreenshot(str);

        Debug.Log("screen saved: " + str);

        // The counter starts at 0 each run, so the third capture at 1920x1080 is named
        // <product>_1920x1080_2_.png.
        scr_i++;

    }

}
