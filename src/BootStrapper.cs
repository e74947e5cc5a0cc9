/*
 * On Awake, caps the frame rate, turns on vsync and starts the logger and cross-promo module.
 * Every frame it draws debug buttons to reload the active scene or toggle the fps counter object.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Assets.Modules.CrossPromo;
using Assets.Modules.Logging;



public class BootStrapper : MonoBehaviour
{
    [SerializeField] private GameObject _fpsCounter;
    private void Awake()
    {
        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 1;
        BzLogger.Instance.Initialize();
        CrossPromoManager.Instance.Init("android", Application.productName);
    }

    private void OnGUI()
    {
        if (GUILayout.Button("Restart"))
        {
            // Reloading by name restarts whichever scene is currently active.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        if (GUILayout.Button("Show/Hide fps"))
        {
            _fpsCounter.gameObject.SetActive(!_fpsCounter.gameObject.activeSelf);
        }
    }
}
