using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Counts app launches in PlayerPrefs and saves the count before storing it in GlobalVars and
/// loading the "game" scene, so the first launch records 1.
/// </summary>
public class Init : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        int launches = PlayerPrefs.HasKey("launches") ? PlayerPrefs.GetInt("launches") : 0;
        launches++;
        PlayerPrefs.SetInt("launches", launches);
        PlayerPrefs.Save();

        GlobalVars.launches = launches;

        SceneManager.LoadScene("game");

    }
}
