/*
 * Every frame, in edit mode too, sizes an orthographic camera so that sceneWidth world units span
 * the screen width, scaled by baseRatio. It then stretches the projection vertically on screens
 * taller than 1920 pixels.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class FitCamera : MonoBehaviour
{
    Camera _camera;

    public float sceneWidth = 10;
    public float baseRatio = 0.5584f;

    public float height = 1;
    public float width = 1;
    // Use this for initialization
    void Start()
    {
        _camera = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        var thisbaseRatio = baseRatio;
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (SceneManager.GetActiveScene().name == SceneNames.Backgammon)
            {
                thisbaseRatio = 1.05f;
                _camera.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
        }

        // With the defaults on a 1080x1920 screen, 10/1080*1920*0.5584 gives a half-height of
        // about 9.93.
        var unitsPerPixel = sceneWidth/Screen.width;
        var desiredHalfHeight = thisbaseRatio*unitsPerPixel*Screen.height;
        _camera.orthographicSize = desiredHalfHeight;

        // Starts each frame from the default projection so the scaling below does not compound.
        _camera.ResetProjectionMatrix();

        var projectionMatrix = _camera.projectionMatrix;


        var heightDif = Screen.height - 1920;
         height = 1;

        if (heightDif > 0)
        {
            // On a screen 2400 pixels high, 1 + 480/2400*0.5 gives 1.1.
            height = height + (heightDif / (float)Screen.height) * .5f;
        }
        projectionMatrix.m11 *= height;
        projectionMatrix.m00 *=  width;
        _camera.projectionMatrix = projectionMatrix;
    }
}
