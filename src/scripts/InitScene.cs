/*
 * Loads the configured start scene on Start; Clear destroys the init camera, the init canvas and
 * this object.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InitScene : MonoBehaviour
{
    public string defaultScene;

    public Canvas initCanvas;

    public Camera initCamera;

    #region Unity callbacks

    void Start()
    {
        // Single mode unloads the current scene.
        SceneManager.LoadScene(defaultScene, LoadSceneMode.Single);
    }

    #endregion

    #region Methods

    public void Clear()
    {
        Destroy(initCamera.gameObject);
        Destroy(initCanvas.gameObject);

        Destroy(gameObject);
    }

    #endregion
}
