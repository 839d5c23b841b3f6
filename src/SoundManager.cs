using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps every AudioSource under this object in a static list and plays sources by their GameObject
/// name, gated by the global sound and music flags. Start builds the list, reads both flags from
/// PlayerPrefs, sets the button sprites and starts the "music" source. The toggle methods flip a
/// flag, swap the sprite and save the choice.
/// </summary>
public class SoundManager : MonoBehaviour
{
  /// <summary>
  /// Assigned only in Start, so the static Play and StartMusic calls need a SoundManager to have
  /// started first; a later Start replaces the list.
  /// </summary>
  public static ArrayList sounds;

  public GameObject sound_button;
  public Sprite sound_on;
  public Sprite sound_off;

  public GameObject music_button;
  public Sprite music_on;
  public Sprite music_off;

  // Start is called before the first frame update
  void Start()
  {
    sounds = new ArrayList();

    AudioSource[] audios = GetComponentsInChildren<AudioSource>();

    foreach (AudioSource audiosource in audios)
    {
      sounds.Add(audiosource);
    }

    // Only the presence of "soundoff" and "musicoff" matters. The stored value is never read, so a
    // missing key means on.
    GlobalVars.sounds = !PlayerPrefs.HasKey("soundoff");
    GlobalVars.music = !PlayerPrefs.HasKey("musicoff");

    if (sound_button != null)
    {
      if (GlobalVars.sounds)
      {
        sound_button.GetComponent<UnityEngine.UI.Image>().sprite = sound_on;
      }
      else
      {
        sound_button.GetComponent<UnityEngine.UI.Image>().sprite = sound_off;
      }
    }

    if (music_button != null)
    {
      if (GlobalVars.music)
      {
        music_button.GetComponent<UnityEngine.UI.Image>().sprite = music_on;
      }
      else
      {
        music_button.GetComponent<UnityEngine.UI.Image>().sprite = music_off;
      }
    }

    StartMusic("music");
  }

  public void ToggleSound()
  {
    if (GlobalVars.sounds)
    {
      GlobalVars.sounds = false;
      sound_button.GetComponent<UnityEngine.UI.Image>().sprite = sound_off;

      PlayerPrefs.SetInt("soundoff", 0);
      PlayerPrefs.Save();
    }
    else
    {
      GlobalVars.sounds = true;
      sound_button.GetComponent<UnityEngine.UI.Image>().sprite = sound_on;

      
      PlayerPrefs.DeleteKey("soundoff");
      PlayerPrefs.Save();
    }
  }

  public void ToggleMusic()
  {
    if (GlobalVars.music)
    {
      GlobalVars.music = false;
      music_button.GetComponent<UnityEngine.UI.Image>().sprite = music_off;
      // Only sources named "music" are stopped; sound effects that are already playing keep going.
      foreach (AudioSource audiosource in sounds)
      {
        if (audiosource.gameObject.name == "music")
        {
          audiosource.Stop();
        }
      }

      PlayerPrefs.SetInt("musicoff", 0);
      PlayerPrefs.Save();
    }
    else
    {
      GlobalVars.music = true;
      music_button.GetComponent<UnityEngine.UI.Image>().sprite = music_on;
      StartMusic("music");

      PlayerPrefs.DeleteKey("musicoff");
      PlayerPrefs.Save();
    }
  }

  /// <summary>
  /// Every source whose name matches will play, so duplicates under one name all sound at once; an
  /// unknown name plays nothing.
  /// </summary>
  public static void Play(string str)
  {
    if (GlobalVars.sounds)
    {
      foreach (AudioSource audiosource in sounds)
      {
        if (audiosource.gameObject.name == str)
        {
          audiosource.Play();
        }
      }
    }
  }

  public static void Play(string str, float pitch)
  {
    
      if (GlobalVars.sounds)
      {
        foreach (AudioSource audiosource in sounds)
        {
          if (audiosource.gameObject.name == str)
          {
            // The pitch stays on the source, so a later Play(str) without a pitch reuses it.
            audiosource.pitch = pitch;
            audiosource.Play();
          }
        }
      }
    
  }

  public static void StartMusic(string str)
  {
      if (GlobalVars.music)
    {
      foreach (AudioSource audiosource in sounds)
      {
        if (audiosource.gameObject.name == str)
        {
          audiosource.Play();
        }
      }
    }
  }
}
