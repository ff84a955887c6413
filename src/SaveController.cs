using UnityEngine;


public class SaveController : Singleton<SaveController>
{
    private bool isFirstPaused;

    void OnApplicationQuit()
    {
        MoneyBar.Instance.Save();
        HeartButton.Instance.Save();
    }

    // Called when app is being pushed to background or coming into foreground (mobile solutions only).
    void OnApplicationPause(bool pauseStatus)
    {
        // Saves only when going to the background, because the app may be killed without
        // OnApplicationQuit.
        if (pauseStatus)
        {
            MoneyBar.Instance.Save();
            HeartButton.Instance.Save();
        }
    }

    public string GetWeaponName()
    {
        // Returns an empty string when no weapon was ever saved.
        return PlayerPrefs.GetString("currWeapon", string.Empty);
    }

    public void SaveWeaponName(string weaponName)
    {
        // Not flushed to disk here; it is written out on a normal quit or a later
        // PlayerPrefs.Save.
        PlayerPrefs.SetString("currWeapon", weaponName);
    }

    
}
