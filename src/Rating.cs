using UnityEngine;

/// <summary>
/// Shows a rating prompt on the second and fourth launch, using the count that Init saves, until
/// the player rates or closes the dialog. Both actions set "rated" to 1, so the prompt does not
/// come back.
/// </summary>
public class Rating : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // With no stored count, the default of 1 keeps the prompt hidden.
        int launches = PlayerPrefs.HasKey("launches") ? PlayerPrefs.GetInt("launches") : 1;
        int rated = PlayerPrefs.HasKey("rated") ? PlayerPrefs.GetInt("rated") : 0;

        Debug.Log("launches: " + launches);

        if (launches == 2 || launches == 4)
        {
            if (rated == 0)
            {
                FindObjectOfType<ManageUI>().SetPanel("pnl_rate");
            }
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void CloseDialog()
    {
        FindObjectOfType<ManageUI>().SetPanel("pnl_running");
        // Closing counts as rated, so a dialog dismissed on launch 2 is not shown on launch 4.
        PlayerPrefs.SetInt("rated", 1);
        PlayerPrefs.Save();
    }

    public void GoURL (string url)
    {
        Application.OpenURL(url);

    }

    public void ShowDialog()
    {
        FindObjectOfType<ManageUI>().SetPanel("pnl_rate");
    }

    public void Rate()
    {
        // Builds the store link from this app's own identifier.
        Application.OpenURL("market://details?id=" + Application.identifier);

        PlayerPrefs.SetInt("rated", 1);
        PlayerPrefs.Save();
    }

    public void PrivacyPolicyLink()
    {
        Application.OpenURL("https://policy-site.example/privacy");

    }

    public void MoreGamesLink()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Sample+Games");
    }

    


}
