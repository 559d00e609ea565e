/*
 * Positions a camera and light around a model for sprite baking, spins the model to a chosen
 * facing, fits the camera zoom, and turns rendered frames into cropped transparent PNG sprites.
 * The Apply*View methods that move the camera place it and the light at twice the model's size
 * diagonal from its centre and then call RotateCamera, which aims both and, when enabled, calls
 * AdjustCamera. The directional helpers leave the camera alone and only turn the model through
 * RotateAnimator. On the image side, ExtractTexture recovers alpha from a black-background and a
 * white-background render, CalcTextureBound and CalcTrimXY find the opaque area, Trim crops it,
 * and SaveTexture and SaveCoordinate write the results. State is read from and written to the
 * passed studio, its model, camera and light, and two tile objects found by name.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Every member is static and takes what it needs as arguments, so calls share nothing except the
/// scene objects they modify.
/// </summary>
public class StudioUtility {
    #region ApplyView
    /// <summary>
    /// 跳转到Top视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyTopView(SpriteBakingStudio studio)
    {
        // The catch blocks only rethrow, so a missing model, camera or light on the studio reaches
        // the caller as the same exception type.
        try {
            // Distance is twice the length of the model's size vector; a 1×2×2 model has magnitude
            // 3, giving a distance of 6.
            float distance = studio.targetModel.GetSize().magnitude * 2;

            // A unit vector tilted topViewAngle degrees up from the -Z direction: at 30 degrees it
            // is (0, 0.5, -0.866), so the camera sits above and behind the model's centre.
            Vector3 mod = new Vector3(0, Mathf.Sin(studio.topViewAngle * Mathf.Deg2Rad), -Mathf.Cos(studio.topViewAngle * Mathf.Deg2Rad));
            studio.targetCamera.transform.position = studio.targetModel.RealCenter + mod.normalized * distance;
            // The light gets the same position as the camera so that lighting follows the
            // viewpoint.
            studio.targetLight.transform.position = studio.targetModel.RealCenter + mod.normalized * distance;

            // Aiming must come after positioning, because RotateCamera derives the look direction
            // from the camera's new position.
            RotateCamera(studio);
        } catch (System.NullReferenceException e) {
            throw e;
        } catch (UnassignedReferenceException e) {
            throw e;
        }
    }

    /// <summary>
    /// 跳转到TopView_Up视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyTopView_Up(SpriteBakingStudio studio) {
        // The directional top-view helpers keep the camera where ApplyTopView put it and only turn
        // the model about the vertical axis, in 45-degree steps from 0 to 315.
        RotateAnimator(studio, 0);
    }

    /// <summary>
    /// 跳转到TopView_UpRight视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyTopView_UpRight(SpriteBakingStudio studio) {
        RotateAnimator(studio, 45);
    }

    /// <summary>
    /// 跳转到TopView_Right视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyTopView_Right(SpriteBakingStudio studio) {
        RotateAnimator(studio, 90);
    }

    /// <summary>
    /// 跳转到TopView_DownRight视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyTopView_DownRight(SpriteBakingStudio studio) {
        RotateAnimator(studio, 135);
    }

    /// <summary>
    /// 跳转到TopView_Down视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyTopView_Down(SpriteBakingStudio studio) {
        RotateAnimator(studio, 180);
    }

    /// <summary>
    /// 跳转到TopView_DownLeft视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyTopView_DownLeft(SpriteBakingStudio studio) {
        RotateAnimator(studio, 225);
    }

    /// <summary>
    /// 跳转到TopView_Left视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyTopView_Left(SpriteBakingStudio studio) {
        RotateAnimator(studio, 270);
    }

    /// <summary>
    /// 跳转到TopView_UpLeft视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyTopView_UpLeft(SpriteBakingStudio studio) {
        RotateAnimator(studio, 315);
    }

    /// <summary>
    /// 跳转到Bottom视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyBottomView(SpriteBakingStudio studio)
    {
        try
        {
            float distance = studio.targetModel.GetSize().magnitude * 2;

            // Straight below the centre; the look direction will then be Vector3.up.
            studio.targetCamera.transform.position = studio.targetModel.RealCenter - Vector3.up * distance;
            studio.targetLight.transform.position = studio.targetModel.RealCenter - Vector3.up * distance;

            RotateCamera(studio);
        }
        catch (System.NullReferenceException e) {
            throw e;
        } catch (UnassignedReferenceException e) {
            throw e;
        }
    }

    /// <summary>
    /// 跳转到Ｂottom_Up视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyBottomView_Up(SpriteBakingStudio studio) {
        // Same 180-degree turn that ApplyTopView_Down uses.
        RotateAnimator(studio, 180);
    }

    /// <summary>
    /// 跳转到Front视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyFrontView(SpriteBakingStudio studio)
    {
        try
        {
            float distance = studio.targetModel.GetSize().magnitude * 2;
            // RealForward comes from the model, so the front view follows the model's own facing
            // rather than the world axes.
            studio.targetCamera.transform.position = studio.targetModel.RealCenter + studio.targetModel.RealForward * distance;
            studio.targetLight.transform.position = studio.targetModel.RealCenter + studio.targetModel.RealForward * distance;
            RotateCamera(studio);
        }
        catch (System.NullReferenceException e)
        {
            throw e;
        }
        catch (UnassignedReferenceException e)
        {
            throw e;
        }
    }

    /// <summary>
    /// 跳转到Rear视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyRearView(SpriteBakingStudio studio)
    {
        try
        {
            float distance = studio.targetModel.GetSize().magnitude * 2;
            // Negating RealForward puts the camera on the opposite side from ApplyFrontView at the
            // same distance.
            studio.targetCamera.transform.position = studio.targetModel.RealCenter + (-studio.targetModel.RealForward) * distance;
            studio.targetLight.transform.position = studio.targetModel.RealCenter + (-studio.targetModel.RealForward) * distance;
            RotateCamera(studio);
        }
        catch (System.NullReferenceException e)
        {
            throw e;
        }
        catch (UnassignedReferenceException e)
        {
            throw e;
        }
    }

    /// <summary>
    /// 跳转到Left视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyLeftView(SpriteBakingStudio studio)
    {
        try
        {
            float distance = studio.targetModel.GetSize().magnitude * 2;
            // Left is the negated RealRight, mirroring ApplyRightView.
            studio.targetCamera.transform.position = studio.targetModel.RealCenter + (-studio.targetModel.RealRight) * distance;
            studio.targetLight.transform.position = studio.targetModel.RealCenter + (-studio.targetModel.RealRight) * distance;
            RotateCamera(studio);
        }
        catch (System.NullReferenceException e)
        {
            throw e;
        }
        catch (UnassignedReferenceException e)
        {
            throw e;
        }
    }

    /// <summary>
    /// 跳转到Right视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyRightView(SpriteBakingStudio studio)
    {
        try
        {
            float distance = studio.targetModel.GetSize().magnitude * 2;
            studio.targetCamera.transform.position = studio.targetModel.RealCenter + studio.targetModel.RealRight * distance;
            studio.targetLight.transform.position = studio.targetModel.RealCenter + studio.targetModel.RealRight * distance;
            RotateCamera(studio);
        }
        catch (System.NullReferenceException e)
        {
            throw e;
        }
        catch (UnassignedReferenceException e)
        {
            throw e;
        }
    }

    /// <summary>
    /// 跳转到Quarter视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView(SpriteBakingStudio studio)
    {
        try
        {
            // The camera starts level with the centre on the world +X side before being raised.
            Vector3 offset = Vector3.right * (studio.targetModel.GetSize().magnitude * 2);
            studio.targetCamera.transform.position = studio.targetModel.RealCenter + offset;
            studio.targetLight.transform.position = studio.targetModel.RealCenter + offset;

            // A flat square seen from elevation φ looks squashed vertically by sin φ, so the
            // elevation is picked as asin(y / x) to make tiles project to the grid ratio; a ratio
            // of (2, 1) gives asin(0.5) = 30 degrees.
            float rotationZ = Mathf.Asin(studio.gridRatio.y / studio.gridRatio.x) * Mathf.Rad2Deg;
            // Rotating about the world forward axis through the centre lifts the camera from +X
            // toward +Y while keeping its distance.
            studio.targetCamera.transform.RotateAround(studio.targetModel.RealCenter, Vector3.forward, rotationZ);
            studio.targetLight.transform.RotateAround(studio.targetModel.RealCenter, Vector3.forward, rotationZ);
            
            StudioUtility.RotateCamera(studio);
        }
        catch (System.NullReferenceException e)
        {
            throw e;
        }
        catch (UnassignedReferenceException e)
        {
            throw e;
        }
    }

    /// <summary>
    /// 跳转到Quarter_45视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_45(SpriteBakingStudio studio) {
        // The quarter-view helpers pass negated angles, so they turn the model the opposite way
        // from the top-view helpers for the same label.
        RotateAnimator(studio, -45);
    }
    /// <summary>
    /// 跳转到Quarter_135视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_135(SpriteBakingStudio studio) {
        RotateAnimator(studio, -135);
    }
    /// <summary>
    /// 跳转到Quarter_225视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_225(SpriteBakingStudio studio) {
        RotateAnimator(studio, -225);
    }
    /// <summary>
    /// 跳转到Quarter_315视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_315(SpriteBakingStudio studio) {
        RotateAnimator(studio, -315);
    }
    /// <summary>
    /// 跳转到Quarter_30视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_30(SpriteBakingStudio studio) {
        RotateAnimator(studio, -30);
    }
    /// <summary>
    /// 跳转到Quarter_90视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_90(SpriteBakingStudio studio) {
        RotateAnimator(studio, -90);
    }
    /// <summary>
    /// 跳转到Quarter_150视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_150(SpriteBakingStudio studio) {
        RotateAnimator(studio, -150);
    }
    /// <summary>
    /// 跳转到Quarter_210视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_210(SpriteBakingStudio studio) {
        RotateAnimator(studio, -210);
    }
    /// <summary>
    /// 跳转到Quarter_270视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_270(SpriteBakingStudio studio) {
        RotateAnimator(studio, -270);
    }
    /// <summary>
    /// 跳转到Quarter_330视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_330(SpriteBakingStudio studio) {
        RotateAnimator(studio, -330);
    }
    /// <summary>
    /// 跳转到Quarter_0视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_0(SpriteBakingStudio studio) {
        // Zero still resets the model to its base facing through RotateAnimator.
        RotateAnimator(studio, 0);
    }
    /// <summary>
    /// 跳转到Quarter_60视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_60(SpriteBakingStudio studio) {
        RotateAnimator(studio, -60);
    }
    /// <summary>
    /// 跳转到Quarter_120视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_120(SpriteBakingStudio studio) {
        RotateAnimator(studio, -120);
    }
    /// <summary>
    /// 跳转到Quarter_180视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_180(SpriteBakingStudio studio) {
        RotateAnimator(studio, -180);
    }
    /// <summary>
    /// 跳转到Quarter_240视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_240(SpriteBakingStudio studio) {
        RotateAnimator(studio, -240);
    }
    /// <summary>
    /// 跳转到Quarter_300视角
    /// </summary>
    /// <param name="studio"></param>
    public static void ApplyQuarterView_300(SpriteBakingStudio studio) {
        RotateAnimator(studio, -300);
    }

    /// <summary>
    /// 设置相机朝向
    /// </summary>
    /// <param name="studio"></param>
    private static void RotateCamera(SpriteBakingStudio studio)
    {
        // When the model is not ready the camera and light stay wherever the caller moved them,
        // with their old rotation and size.
        if (!studio.targetModel.IsReady())
        {
            return;
        }
        try
        {
            // The light gets the camera's look rotation as well, so it points the same way.
            Vector3 lookAt = studio.targetModel.RealCenter - studio.targetCamera.transform.position;
            studio.targetCamera.transform.rotation = Quaternion.LookRotation(lookAt.normalized);
            studio.targetLight.transform.rotation = Quaternion.LookRotation(lookAt.normalized);

            if (studio.adjustCameraSize)
            {
                // Only the model's min and max corners are projected; the screen box is the
                // rectangle those two points span, ordered with Max and Min because either can
                // land on either side.
                Vector3 p0 = studio.targetCamera.WorldToScreenPoint(studio.targetModel.GetMinPos());
                Vector3 p1 = studio.targetCamera.WorldToScreenPoint(studio.targetModel.GetMaxPos());
                float maxX = Mathf.Max(p1.x, p0.x);
                float minX = Mathf.Min(p1.x, p0.x);
                float maxY = Mathf.Max(p1.y, p0.y);
                float minY = Mathf.Min(p1.y, p0.y);
                // Sizes are in screen pixels, matching camera.pixelWidth and pixelHeight used in
                // AdjustCamera.
                float w = maxX - minX;
                float h = maxY - minY;

                // The measurement is taken with the camera's current size, so AdjustCamera
                // rescales relative to whatever zoom it already has.
                AdjustCamera(studio.targetCamera, studio.adjustTightness, w, h);
            }
        }
        catch (System.NullReferenceException e)
        {
            throw e;
        }
        catch (UnassignedReferenceException e)
        {
            throw e;
        }
    }

    /// <summary>
    /// 设置相机Size
    /// </summary>
    /// <param name="camera">摄像机</param>
    /// <param name="tightness">模型在2D窗口中的紧凑度（百分比形式：0.1~1.0）</param>
    /// <param name="modelScreenWidth">模型在2D窗口中的像素宽度</param>
    /// <param name="modelScreenHeight">模型在2D窗口中的像素高度</param>
    private static void AdjustCamera(Camera camera, float tightness, float modelScreenWidth, float modelScreenHeight)
    {
        try {
            // Tightness below 0.1 turns fitting off and leaves the camera unchanged.
            if (tightness < 0.1f) {
                return;
            }

            // The target window is the screen shrunk by tightness; at 1000×600 pixels and 0.8 it
            // is 800×480.
            float windowWidth = camera.pixelWidth * tightness;
            float windowHeight = camera.pixelHeight * tightness;
            // If the model overflows the window in either direction, the size grows by the larger
            // overflow ratio; a 1000×400 model in an 800×480 window gives ratios 1.25 and 0.83, so
            // orthographicSize is multiplied by 1.25.
            if (modelScreenWidth > windowWidth || modelScreenHeight > windowHeight)
            {
                float widthZoom = modelScreenWidth / windowWidth;
                float heightZoom = modelScreenHeight / windowHeight;
                float scale = Mathf.Max(widthZoom, heightZoom);
                if (camera.orthographic)
                {
                    // Orthographic size scales the visible area linearly, so after this the
                    // overflowing dimension fills the window exactly.
                    camera.orthographicSize *= scale;
                }
                else
                {
                    camera.fieldOfView *= scale;
                }
            }
            else if (modelScreenWidth < windowWidth && modelScreenHeight < windowHeight)
            {
                // Reached only when the model is strictly smaller in both directions; if one side
                // exactly matches the window and the other is smaller, nothing changes.
                float widthZoom = windowWidth / modelScreenWidth;
                float heightZoom = windowHeight / modelScreenHeight;
                // The smaller enlargement ratio is used so the model grows until its tighter
                // dimension fills the window without the other overflowing; a 400×240 model in
                // 800×480 gives ratios 2 and 2, so the size is halved.
                float scale = Mathf.Min(widthZoom, heightZoom);
                if (camera.orthographic)
                {
                    camera.orthographicSize /= scale;
                }
                else
                {
                    camera.fieldOfView /= scale;
                }
            }
        } catch (System.NullReferenceException e) {
            throw e;
        } catch (UnassignedReferenceException e) {
            throw e;
        }
    }

    /// <summary>
    /// 旋转动画物体到Up方向
    /// </summary>
    /// <param name="studio"></param>
    /// <param name="angle">与Up方向的夹角</param>
    private static void RotateAnimator(SpriteBakingStudio studio, float angle) {
        try {
            // Resetting the local rotation first makes each call set an absolute facing instead of
            // adding to the previous one, and makes RealForward below read the unrotated
            // direction.
            studio.targetModel.transform.localRotation = Quaternion.identity;
            // Vector3.Angle returns an unsigned value from 0 to 180, so the direction of the base
            // correction has to come from forwordType.
            float baseAngle = Vector3.Angle(studio.targetModel.RealForward, studio.targetModel.OriForward);
            // For PositiveX models the base correction turns the other way; a 90-degree offset
            // becomes -90.
            if (studio.targetModel.forwordType == StudioModel.ForwardType.PositiveX) {
                baseAngle *= -1f;
            }

            // Rotating about world up through RealCenter turns the model in place around its
            // visual centre rather than around its transform origin.
            studio.targetModel.transform.RotateAround(studio.targetModel.RealCenter, Vector3.up, baseAngle + angle);
        }
        catch (System.NullReferenceException e)
        {
            throw e;
        }
        catch (UnassignedReferenceException e)
        {
            throw e;
        }
    }
    #endregion

    #region 获取精灵
    /// <summary>
    /// 从两张纯色背景提取图片
    /// </summary>
    public static Texture2D ExtractTexture(Texture2D texOnBlack, Texture2D texOnWhite, int width, int height) {
        // Over black a pixel renders as alpha·color, and over white as alpha·color + (1 − alpha),
        // so the white-minus-black difference is 1 − alpha.
        Texture2D newTex = new Texture2D(width, height, TextureFormat.ARGB32, false);
        for (int y = 0; y < newTex.height; y++) {
            for (int x = 0; x < newTex.width; x++) {
                Color colorOnBlack = texOnBlack.GetPixel(x, y);
                Color colorOnWhite = texOnWhite.GetPixel(x, y);
                // Per-channel differences; a fully transparent pixel is 0 on black and 1 on white,
                // giving 1.
                float r = colorOnWhite.r - colorOnBlack.r;
                float g = colorOnWhite.g - colorOnBlack.g;
                float b = colorOnWhite.b - colorOnBlack.b;
                float gray = colorOnWhite.grayscale - colorOnBlack.grayscale;

                // The smallest of the three channel differences and the grayscale difference is
                // used, which yields the largest alpha estimate among them.
                float minAlpha = Mathf.Min(r, g);
                minAlpha = Mathf.Min(minAlpha, b);
                minAlpha = Mathf.Min(minAlpha, gray);
                // Example: black 0.3 and white 0.8 in every channel give a difference of 0.5 and
                // an alpha of 0.5.
                float alpha = 1 - minAlpha;
                Color newColor = Color.clear;
                // Alpha 0 means nothing was rendered, so the pixel stays Color.clear instead of
                // dividing by zero.
                if (alpha != 0) {
                    // Dividing by alpha undoes the premultiplication by the black background: 0.3
                    // / 0.5 gives a colour of 0.6.
                    newColor = colorOnBlack / alpha;
                }
                // Alpha is set after the division, because dividing the Color also divides its
                // alpha component.
                newColor.a = alpha;

                newTex.SetPixel(x, y, newColor);
            }
        }
        return newTex;
    }

    /// <summary>
    /// 计算trim区域
    /// </summary>
    /// <param name="studio"></param>
    /// <param name="symmetricByPivot"></param>
    /// <param name="pivotX"></param>
    /// <param name="pivotY"></param>
    /// <param name="maxWidth"></param>
    /// <param name="maxHeight"></param>
    /// <param name="sttX"></param>
    /// <param name="endX"></param>
    /// <param name="sttY"></param>
    /// <param name="endY"></param>
    /// <param name="trimSttX"></param>
    /// <param name="trimEndX"></param>
    /// <param name="trimSttY"></param>
    /// <param name="trimEndY"></param>
	public static void CalcTrimXY(SpriteBakingStudio studio, bool symmetricByPivot, int pivotX, int pivotY, int maxWidth, int maxHeight, int sttX, int endX, int sttY, int endY, ref int trimSttX, ref int trimEndX, ref int trimSttY, ref int trimEndY) {
        // With symmetricByPivot, the side of the pivot with less content is widened to match the
        // other, so the pivot ends up in the middle of the range.
        if (symmetricByPivot) {
            // Example: pivotX 50, sttX 20, endX 60 gives d0 30 and d1 10, so endX becomes 80, or
            // 69 when maxWidth is 70.
            int d0 = pivotX - sttX;
            int d1 = endX - pivotX;
            if (d0 > d1) {
                endX = pivotX + d0;
                if (endX >= maxWidth) {
                    endX = maxWidth - 1;
                }
            } else if (d1 > d0) {
                // Clamping at 0 and at maxWidth − 1 keeps the range inside the image, so symmetry
                // can be lost at the edges.
                sttX = pivotX - d1;
                if (sttX < 0) {
                    sttX = 0;
                }
            }

            // Vertical symmetry is applied only for the Top view type; other view types keep their
            // own Y range.
            if (studio.viewType == SpriteBakingStudio.ViewType.Top) {
                d0 = pivotY - sttY;
                d1 = endY - pivotY;
                if (d0 > d1) {
                    endY = pivotY + d0;
                    if (endY >= maxHeight) {
                        endY = maxHeight - 1;
                    }
                } else if (d1 > d0) {
                    sttY = pivotY - d1;
                    if (sttY < 0) {
                        sttY = 0;
                    }
                }
            }
        }

        // The ref values are only ever widened, never narrowed, so repeated calls build one box
        // that covers every range passed in.
        trimSttX = Mathf.Min(trimSttX, sttX);
        trimEndX = Mathf.Max(trimEndX, endX);
        trimSttY = Mathf.Min(trimSttY, sttY);
        trimEndY = Mathf.Max(trimEndY, endY);
    }

    /// <summary>
    /// 对精灵进行trim
    /// </summary>
    /// <param name="tex"></param>
    /// <param name="trimSttX"></param>
    /// <param name="trimEndX"></param>
    /// <param name="trimSttY"></param>
    /// <param name="trimEndY"></param>
    /// <returns></returns>
    public static Texture2D Trim(Texture2D tex, int trimSttX, int trimEndX, int trimSttY, int trimEndY) {
        try {
            // The end indices are inclusive: start 10 and end 19 give a width of 10 pixels.
            int width = trimEndX - trimSttX + 1;
            int height = trimEndY - trimSttY + 1;

            Texture2D trimedTex = new Texture2D(width, height, TextureFormat.RGBA32, false);
            for (int y = 0; y < trimedTex.height; y++) {
                for (int x = 0; x < trimedTex.width; x++) {
                    // Source pixels are offset by the trim start, so the output's origin is the
                    // trim box's lower-left corner.
                    Color c = tex.GetPixel(trimSttX + x, trimSttY + y);
                    trimedTex.SetPixel(x, y, c);
                }
            }
            return trimedTex;
        } catch (System.NullReferenceException e) {
            throw e;
        } catch (UnassignedReferenceException e) {
            throw e;
        } catch (UnityException e) {
            throw e;
        }
    }

    /// <summary>
    /// 获取精灵外边缘边界
    /// </summary>
    /// <param name="tex"></param>
    /// <param name="pivotX"></param>
    /// <param name="pivotY"></param>
    /// <param name="minX"></param>
    /// <param name="maxX"></param>
    /// <param name="minY"></param>
    /// <param name="maxY"></param>
    public static void CalcTextureBound(Texture2D tex, int pivotX, int pivotY, out int minX, out int maxX, out int minY, out int maxY) {
        try {
            // The sentinels mark 'not found yet' and also stop each outer loop once a bound is
            // set.
            minX = int.MaxValue;
            maxX = int.MinValue;
            minY = int.MaxValue;
            maxY = int.MinValue;

            // Scans columns left to right for the first pixel with non-zero alpha, giving the
            // leftmost opaque column.
            for (int x = 0; x < tex.width && minX == int.MaxValue; x++) {
                for (int y = 0; y < tex.height; y++) {
                    float alpha = tex.GetPixel(x, y).a;
                    if (alpha != 0) {
                        minX = x;
                        break;
                    }
                }
            }

            // Rows are scanned from the bottom, starting at minX, since nothing to its left is
            // opaque.
            for (int y = 0; y < tex.height && minY == int.MaxValue; y++) {
                for (int x = minX; x < tex.width; x++) {
                    float alpha = tex.GetPixel(x, y).a;
                    if (alpha != 0) {
                        minY = y;
                        break;
                    }
                }
            }

            // The rightmost column is searched from the right edge, starting at minY, since no row
            // below it is opaque.
            for (int x = tex.width - 1; x >= minX && maxX == int.MinValue; x--) {
                for (int y = minY; y < tex.height; y++) {
                    float alpha = tex.GetPixel(x, y).a;
                    if (alpha != 0) {
                        maxX = x;
                        break;
                    }
                }
            }

            // The top row is searched only within the known horizontal extent.
            for (int y = tex.height - 1; y >= minY && maxY == int.MinValue; y--) {
                for (int x = minX; x <= maxX; x++) {
                    float alpha = tex.GetPixel(x, y).a;
                    if (alpha != 0) {
                        maxY = y;
                        break;
                    }
                }
            }

            // The box is widened to include the pivot, so the pivot always lies inside the
            // reported bounds.
            if (pivotX < minX) {
                // On a fully transparent texture none of the scans find a pixel, and these four
                // checks collapse the bounds onto the pivot point.
                minX = pivotX;
            }
            if (pivotX > maxX) {
                maxX = pivotX;
            }
            if (pivotY < minY) {
                minY = pivotY;
            }
            if (pivotY > maxY) {
                maxY = pivotY;
            }
        } catch (System.NullReferenceException e) {
            throw e;
        } catch (UnassignedReferenceException e) {
            throw e;
        }
    }

    /// <summary>
	/// 绘制地块
    /// </summary>
	/// <param name="studio"></param>
	public static void SetTile(SpriteBakingStudio studio)
    {
        try {
            // The tile is only placed for a model that exists and is ready; otherwise the tiles
            // are left as they are.
            if (studio.targetModel == null || !studio.targetModel.IsReady())
            {
                return;
            }

            // Both tile objects are looked up by name in the scene; if either is missing, nothing
            // is moved.
            GameObject diaTile = GameObject.Find("DiaTile");
            GameObject hexTile = GameObject.Find("HexTile");
            if (diaTile == null || hexTile == null)
            {
                return;
            }
            // When the model has no tile or the view is not Quarter, both tiles are hidden by
            // moving them far away.
            if (!studio.targetModel.IsTileAvailable() || studio.viewType != SpriteBakingStudio.ViewType.Quarter)
            {
                diaTile.transform.position = new Vector3(10000, 10000, 10000);
                hexTile.transform.position = new Vector3(10000, 10000, 10000);
                return;
            }

            // Only the tile matching the grid type is fitted and the other is moved away; a grid
            // type outside these three moves neither.
            if (studio.gridType == SpriteBakingStudio.GridType.Diamond)
            {
                SetTile(studio.targetModel, diaTile, studio.gridType);
                hexTile.transform.position = new Vector3(10000, 10000, 10000);
            } else if (studio.gridType == SpriteBakingStudio.GridType.HorizontalHexagon ||
                       studio.gridType == SpriteBakingStudio.GridType.VerticalHexagon)
            {
                SetTile(studio.targetModel, hexTile, studio.gridType);
                diaTile.transform.position = new Vector3(10000, 10000, 10000);
            }
        }
        catch (System.NullReferenceException e) {
            throw e;
        } catch (UnassignedReferenceException e) {
            throw e;
        } catch (System.DivideByZeroException e) {
            throw e;
        }
    }

    /// <summary>
    /// Lays one tile under the model and scales it so the tile's width matches the model's larger
    /// horizontal extent.
    /// </summary>
    private static void SetTile(StudioModel model, GameObject tile, SpriteBakingStudio.GridType gridType) {
        try {
            Renderer itemRenderer = tile.GetComponent<Renderer>();
            if (itemRenderer == null) {
                return;
            }

            // Scale is reset to 1 before measuring so that the renderer bounds read below reflect
            // the unscaled tile.
            tile.transform.localScale = new Vector3(1, 1, 1);
            // RealBottom places the tile at the model's base.
            tile.transform.position = model.RealBottom;

            // The larger of the X and Z extents is used, so the tile covers the model in both
            // horizontal directions.
            float modelWidth = Mathf.Max(model.GetExactSize().x, model.GetExactSize().z);
            float tileWidth = 0;
            if (gridType == SpriteBakingStudio.GridType.Diamond)
            {
                // A square turned 45 degrees has side equal to its width divided by √2; a bounds
                // width of 2 gives 1.414.
                tileWidth = itemRenderer.bounds.size.x / 2 * (1 / Mathf.Sqrt(2)) * 2;
            }
            else if (gridType == SpriteBakingStudio.GridType.HorizontalHexagon || gridType == SpriteBakingStudio.GridType.VerticalHexagon)
            {
                // A hexagon with corner-to-corner width W is W·√3/2 across its flats; a width of 2
                // gives 1.732.
                tileWidth = itemRenderer.bounds.size.x / 2 * (Mathf.Sqrt(3) / 2) * 2;
            }

            // Example: a model 3 wide on a diamond tile with width 1.414 gives a scale of about
            // 2.12; Y stays at 1 so the tile keeps its thickness.
            float scale = modelWidth / tileWidth;
            tile.transform.localScale = new Vector3(tile.transform.localScale.x * scale, 1, tile.transform.localScale.z * scale);

            tile.transform.rotation = Quaternion.identity;
            // The vertical hexagon is the horizontal one turned 90 degrees about the vertical axis
            // through its position.
            if (gridType == SpriteBakingStudio.GridType.VerticalHexagon)
            {
                tile.transform.RotateAround(tile.transform.position, Vector3.up, 90);
            }
        }
        catch (System.NullReferenceException e) {
            throw e;
        } catch (UnassignedReferenceException e) {
            throw e;
        } catch (System.DivideByZeroException e) {
            throw e;
        }
    }

    /// <summary>
    /// 保存图片文件
    /// </summary>
    /// <param name="dirPath"></param>
    /// <param name="fileName"></param>
    /// <param name="tex"></param>
    public static void SaveTexture(string dirPath, string fileName, Texture2D tex) {
        try {
            // The ".png" extension is appended to fileName; an existing file at that path is
            // overwritten.
            string path = Path.Combine(dirPath, fileName + ".png");
            byte[] bytes = tex.EncodeToPNG();
            File.WriteAllBytes(path, bytes);
        }catch (FileNotFoundException e) {
            // Only a FileNotFoundException is logged before rethrowing; other I/O errors propagate
            // without a log entry.
            Debug.LogError(e.Message);
            throw e;
        } catch (System.NullReferenceException e) {
            throw e;
        } catch (UnassignedReferenceException e) {
            throw e;
        }
    }

    /// <summary>
    /// 保存坐标信息
    /// </summary>
    /// <param name="dirPath"></param>
    /// <param name="fileName"></param>
    /// <param name="text"></param>
    public static void SaveCoordinate(string dirPath, string fileName, string text) {
        try {
            // Coordinate text is written beside the image with a ".coord" extension, replacing any
            // existing file.
            string path = Path.Combine(dirPath, fileName + ".coord");
            File.WriteAllText(path, text);
        } catch (FileNotFoundException e) {
            Debug.LogError(e.Message);
            throw e;
        } catch (System.NullReferenceException e) {
            throw e;
        } catch (UnassignedReferenceException e) {
            throw e;
        }
    }
    #endregion
}
