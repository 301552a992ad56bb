/*
 * Shrinks the attached camera's viewport so that the area given by the width and height rates is
 * centred on screen, with bars on the sides or on the top and bottom.
 */
using UnityEngine;
//  根据调整屏幕宽高比不一致造成的缩放问题
//  调整Camera.ViewportRect问题
[RequireComponent(typeof(Camera))]
public class RateCameraViewPortRect : MonoBehaviour
{
    /// <summary>
    /// The new rect is built from the current camera rect, so each call shrinks it again rather
    /// than resetting it.
    /// </summary>
    public void UpdateResolution(float widthRate, float heightRate)
    {
        float deviceWidth = Screen.width / widthRate;
        float deviceHeight = Screen.height / heightRate;
        int width = Screen.width;
        int height = Screen.height;

        if (deviceWidth > deviceHeight)
        {
            if (!Application.isEditor &&
                width < height)//Editor下 不要转 // 手机设备上， 横竖屏
                width = height;
            // With both rates at 1 on a 1920x1080 screen, the margin is 420/1920 = 0.21875, so the
            // width is scaled by 0.5625 and x moves right by 0.21875.
            float sideMargin = (deviceWidth - deviceHeight) * 0.5f;
            sideMargin = sideMargin / deviceWidth;
            camera.rect = new Rect(width * sideMargin / width + camera.rect.x * (1 - 2 * sideMargin),
                                             camera.rect.y,
                                             camera.rect.width * (1 - 2 * sideMargin),
                                             camera.rect.height);
        }
        else if (deviceWidth < deviceHeight)
        {
            if (!Application.isEditor &&
                height < width)//Editor下 不要转 // 手机设备上， 横竖屏
                height = width;
            // This centres the view vertically the same way: y moves up by the margin fraction and
            // the height loses twice that fraction.
            float topMargin = (deviceHeight - deviceWidth) * 0.5f;
            topMargin = topMargin / deviceHeight;
            camera.rect = new Rect(camera.rect.x,
                                height * topMargin / height + camera.rect.y * (1 - 2 * topMargin),
                                             camera.rect.width,
                                             camera.rect.height * (1 - 2 * topMargin));
        }
        else
        {
        }
    }
}
