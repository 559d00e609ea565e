/*
 * Bakes a model's animation into sprite frames. SampleFrames builds a five-state machine, and each
 * later UpdateState call runs one step of it: Initialize, then BeginFrame, CaptureTexture and
 * EndFrame repeated samplingCount times, then Finalize. Each capture renders the model twice, once
 * on black and once on white, to get a texture with transparency, stores it in studio.smpDataList,
 * and folds its pixel bounds into shared trim and min/max trackers. Finalize restores the camera,
 * crops every stored texture to the union bounds plus a margin, and lists the frames that set any
 * extreme as recommended and selected; errors jump straight to Finalize.
 */
using UnityEngine;

public class FrameSampler
{
    public delegate void EndDelegate ();

    /// <summary>
    /// Running minimum of an integer together with the sample index where it was reached; Init
    /// seeds value with int.MaxValue so any smaller reading replaces it, and frame -1 means no
    /// reading has replaced it yet.
    /// </summary>
    struct IntMinAndFrame
    {
        public int value;
        public int frame;

        public void Init () {
            value = int.MaxValue;
            frame = -1;
        }
    }

    /// <summary>
    /// Running maximum counterpart of IntMinAndFrame, seeded with int.MinValue so any larger
    /// reading replaces it.
    /// </summary>
    struct IntMaxAndFrame
    {
        public int value;
        public int frame;

        public void Init () {
            value = int.MinValue;
            frame = -1;
        }
    }

    /// <summary>
    /// Float running minimum used for the model's exact size; Init seeds it from int.MaxValue, and
    /// frame -1 means no reading yet.
    /// </summary>
    struct FloatMinAndFrame
    {
        public float value;
        public int frame;

        public void Init () {
            value = int.MaxValue;
            frame = -1;
        }
    }

    /// <summary>
    /// Float running maximum for the model's exact size, seeded from int.MinValue.
    /// </summary>
    struct FloatMaxAndFrame
    {
        public float value;
        public int frame;

        public void Init () {
            value = int.MinValue;
            frame = -1;
        }
    }


    /// <summary>
    /// Single shared sampler handed out by GetInstance.
    /// </summary>
    private static FrameSampler instance;

    private SpriteBakingStudio studio = null;
    /// <summary>
    /// Invoked from the finally block of OnFinalize, so it also runs when a handler ended sampling
    /// early through an exception.
    /// </summary>
    public  EndDelegate        OnEnd  = null;

    /// <summary>
    /// Non-null from SampleFrames until the start of OnFinalize; IsSamplingNow and UpdateState both
    /// key off this.
    /// </summary>
    private SimpleStateMachine<SamplingState> stateMachine;
    public enum SamplingState {
        Initialize,
        BeginFrame,
        CaptureTexture,
        EndFrame,
        Finalize
    }


    /// <summary>
    /// Index of the sample being taken, 0 to samplingCount - 1; every tracker records it as the
    /// frame of a new extreme.
    /// </summary>
    private int   currFrame = 0;
    private float currTime = 0.0f;

    private int resolutionX = 0;
    private int resolutionY = 0;

    /// <summary>
    /// Camera background saved in OnInitialize, because capture overwrites it with black and white,
    /// and put back in OnFinalize.
    /// </summary>
    private Color tempCamBgColor = Color.black;

    /// <summary>
    /// Model pivot in render-texture pixels, passed to the bound and trim calculations for every
    /// sample.
    /// </summary>
    private int pivotX = 0;
    private int pivotY = 0;


    /// <summary>
    /// Crop box shared by all samples, passed by ref to CalcTrimXY each capture and padded in
    /// TrimAll; it starts inverted so the first sample's bounds can set it.
    /// </summary>
    private int trimSttX = int.MaxValue;
    private int trimEndX = int.MinValue;
    private int trimSttY = int.MaxValue;
    private int trimEndY = int.MinValue;


    /// <summary>
    /// Per-sample extremes of sprite width, height and pixel position; the frames they record
    /// become recommended frames.
    /// </summary>
    private IntMinAndFrame smpWidthMin = new IntMinAndFrame ();
    private IntMaxAndFrame smpWidthMax = new IntMaxAndFrame ();

    private IntMinAndFrame smpHeightMin = new IntMinAndFrame ();
    private IntMaxAndFrame smpHeightMax = new IntMaxAndFrame ();

    private IntMinAndFrame smpXMin = new IntMinAndFrame ();
    private IntMaxAndFrame smpXMax = new IntMaxAndFrame ();

    private IntMinAndFrame smpYMin = new IntMinAndFrame ();
    private IntMaxAndFrame smpYMax = new IntMaxAndFrame ();


    // For computing bounds.

    private FloatMinAndFrame minXBound = new FloatMinAndFrame ();
    private FloatMaxAndFrame maxXBound = new FloatMaxAndFrame ();

    private FloatMinAndFrame minYBound = new FloatMinAndFrame ();
    private FloatMaxAndFrame maxYBound = new FloatMaxAndFrame ();

    private FloatMinAndFrame minZBound = new FloatMinAndFrame ();
    private FloatMaxAndFrame maxZBound = new FloatMaxAndFrame ();


    public static FrameSampler GetInstance ()
    {
        if (instance == null) {
            instance = new FrameSampler ();
        }
        return instance;
    }

    public bool IsSamplingNow ()
    {
        // True only between SampleFrames and the first line of OnFinalize.
        return (stateMachine != null ? true : false);
    }


    /// <summary>
    /// Only sets up the machine in the Initialize state; nothing is rendered until UpdateState is
    /// called. Calling it again replaces any machine already running.
    /// </summary>
    public void SampleFrames (SpriteBakingStudio argStudio)
    {
        studio = argStudio;

        stateMachine = new SimpleStateMachine<SamplingState>();
        stateMachine.AddState (SamplingState.Initialize,    OnInitialize);
        stateMachine.AddState (SamplingState.BeginFrame,    OnBeginFrame);
        stateMachine.AddState (SamplingState.CaptureTexture,OnCaptureTexture);
        stateMachine.AddState (SamplingState.EndFrame,      OnEndFrame);
        stateMachine.AddState (SamplingState.Finalize,      OnFinalize);

        stateMachine.ChangeState (SamplingState.Initialize);
    }

    /// <summary>
    /// Each call runs exactly one handler, and every handler changes state or clears the machine.
    /// Without errors, samplingCount 4 takes 1 + 3 × 4 + 1 = 14 calls.
    /// </summary>
    public void UpdateState ()
    {
        if (stateMachine != null) {
            stateMachine.Update ();
        }
    }


    public void OnInitialize ()
    {
        try
        {
            // Puts the model at frame 0, time 0 before the pivot is projected, so the pivot is
            // taken from the starting pose.
            UpdateFrame ();           
            
            currFrame = 0;
            currTime  = 0;

            resolutionX = (int)studio.textureResolution.x;
            resolutionY = (int)studio.textureResolution.y;

            // Sized to the texture resolution, so WorldToScreenPoint below yields pixel
            // coordinates inside the captured textures.
            studio.targetCamera.targetTexture = new RenderTexture (resolutionX, resolutionY, 24, RenderTextureFormat.ARGB32);
            studio.targetCamera.clearFlags = CameraClearFlags.Skybox;

            tempCamBgColor = studio.targetCamera.backgroundColor;


            // For Character.

            if (studio.viewType == SpriteBakingStudio.ViewType.Quarter) {
                // In quarter view the tile objects are moved far off so they do not appear in the
                // captures; OnFinalize calls StudioUtility.SetTile afterwards.
                GameObject dia = GameObject.Find ("DiaTile");
                if (dia != null) {
                    dia.transform.position = new Vector3 (10000, 10000, 10000);
                }

                GameObject hex = GameObject.Find ("HexTile");
                if (hex != null) {
                    hex.transform.position = new Vector3 (10000, 10000, 10000);
                }
            }


            Vector3 vp = studio.targetCamera.WorldToScreenPoint (studio.targetModel.GetPivotPosition());
            pivotX = (int)vp.x;
            pivotY = (int)vp.y;



            // Reset here because the sampler is a shared instance, and values from a previous run
            // would otherwise widen this run's crop.
            trimSttX = int.MaxValue;
            trimSttY = int.MaxValue;

            trimEndX = int.MinValue;
            trimEndY = int.MinValue;


            smpWidthMin.Init ();
            smpWidthMax.Init ();

            smpHeightMin.Init ();
            smpHeightMax.Init ();

            smpXMin.Init ();
            smpXMax.Init ();

            smpYMin.Init ();
            smpYMax.Init ();


            minXBound.Init ();
            maxXBound.Init ();

            minYBound.Init ();
            maxYBound.Init ();

            minZBound.Init ();
            maxZBound.Init ();


            // Cleared so the frames and indices of a previous run do not mix with this one.
            studio.smpDataList       .Clear ();
            studio.recommendedFrames .Clear ();
            studio.selectedFrames    .Clear ();

            stateMachine.ChangeState (SamplingState.BeginFrame);
        }
        catch (System.NullReferenceException) {
            stateMachine.ChangeState (SamplingState.Finalize);
        }
        catch (UnassignedReferenceException) {
            stateMachine.ChangeState (SamplingState.Finalize);
        }
    }

    public void OnBeginFrame ()
    {
        try
        {
            float ratio = 0.0f;
            // Frame 0 and any frame outside the range keep ratio 0. With samplingCount 5, frame 2
            // gives 2 / 4 = 0.5 and frame 4 gives 1.0. With samplingCount 1 the condition never
            // holds, so the division by zero is never reached.
            if (1 <= currFrame && currFrame <= (studio.samplingCount - 1)) {
                ratio = (float)currFrame / (studio.samplingCount - 1);
            }

            currTime = studio.targetModel.GetTimeForRatio (ratio);

            UpdateFrame (currFrame, currTime);

            studio.targetModel.SetShadow (true);
            
            stateMachine.ChangeState (SamplingState.CaptureTexture);
        }
        catch (System.NullReferenceException) {
            stateMachine.ChangeState (SamplingState.Finalize);
        }
        catch (UnassignedReferenceException) {
            stateMachine.ChangeState (SamplingState.Finalize);
        }
        catch (System.IndexOutOfRangeException) {
            stateMachine.ChangeState (SamplingState.Finalize);
        }
    }

    public void OnCaptureTexture ()
    {
        try
        {
            // Both reads cover the whole render texture, starting at its origin.
            Rect rect = new Rect (0, 0, resolutionX, resolutionY);


            // Black background first.

            studio.targetCamera.backgroundColor = Color.black;
            // ReadPixels reads from RenderTexture.active, so the target texture is made active
            // after rendering and before reading.
            studio.targetCamera.Render ();
            RenderTexture.active = studio.targetCamera.targetTexture;

            Texture2D blackTex = new Texture2D (resolutionX, resolutionY, TextureFormat.RGB24, false);
            blackTex.ReadPixels (rect, 0, 0);
            blackTex.Apply ();



            // Finally, white background.

            rect = new Rect (0, 0, resolutionX, resolutionY);

            studio.targetCamera.backgroundColor = Color.white;
            studio.targetCamera.Render ();
            RenderTexture.active = studio.targetCamera.targetTexture;

            Texture2D whiteTex = new Texture2D (resolutionX, resolutionY, TextureFormat.RGB24, false);
            whiteTex.ReadPixels (rect, 0, 0);
            whiteTex.Apply ();



            // Extract transparency from white and black result.

            Texture2D capturedTex = StudioUtility.ExtractTexture (blackTex, whiteTex,resolutionX, resolutionY);



            // Holds the full-resolution capture and its time; TrimAll later replaces tex with the
            // cropped copy.
            SpriteBakingStudio.SamplingData smpData = new SpriteBakingStudio.SamplingData ();
            smpData.tex    = capturedTex;
            smpData.time   = currTime;

            studio.smpDataList.Add (smpData);



            int wMin;
            int wMax;

            int hMin;
            int hMax;


            // The bounds are inclusive pixel ranges: wMin 40 and wMax 139 give a width of 139 - 40
            // + 1 = 100.
            StudioUtility.CalcTextureBound (capturedTex, pivotX, pivotY, out wMin, out wMax, out hMin, out hMax);

            StudioUtility.CalcTrimXY (studio, false,
                                      pivotX,        pivotY,
                                      resolutionX,   resolutionY,
                                      wMin,          wMax,         hMin,       hMax,
                                      ref trimSttX,  ref trimEndX, ref trimSttY, ref trimEndY);

         
            // Comparisons are strict, so on a tie the earliest sample keeps the record.
            GetMinFrame (ref smpWidthMin,  wMax - wMin + 1);
            GetMaxFrame (ref smpWidthMax,  wMax - wMin + 1);

            GetMinFrame (ref smpHeightMin, hMax - hMin + 1);
            GetMaxFrame (ref smpHeightMax, hMax - hMin + 1);


            GetMinFrame (ref smpXMin, wMin);
            GetMaxFrame (ref smpXMax, wMax);

            GetMinFrame (ref smpYMin, hMin);
            GetMaxFrame (ref smpYMax, hMax);


            // Unlike the pixel bounds, this tracks the model's own size for each sample.
            Vector3 exactSize = studio.targetModel.GetExactSize ();

            GetMinFrame (ref minXBound, exactSize.x);
            GetMaxFrame (ref maxXBound, exactSize.x);

            GetMinFrame (ref minYBound, exactSize.y);
            GetMaxFrame (ref maxYBound, exactSize.y);

            GetMinFrame (ref minZBound, exactSize.z);
            GetMaxFrame (ref maxZBound, exactSize.z);


            stateMachine.ChangeState (SamplingState.EndFrame);
        }
        catch (System.NullReferenceException) {
            stateMachine.ChangeState (SamplingState.Finalize);
        }
        catch (UnassignedReferenceException) {
            stateMachine.ChangeState (SamplingState.Finalize);
        }
    }

    public void OnEndFrame ()
    {
        // After the last sample, currFrame equals samplingCount and sampling moves to Finalize.
        currFrame ++;

        if (currFrame < studio.samplingCount) {
            stateMachine.ChangeState (SamplingState.BeginFrame);
        }
        else {
            stateMachine.ChangeState (SamplingState.Finalize);
        }
    }

    public void OnFinalize ()
    {
        try
        {
            // Cleared first, so IsSamplingNow turns false and UpdateState stops calling in even if
            // a later step throws.
            stateMachine = null;

            
            StudioUtility.SetTile (studio);

            // Returns the model and every updater to frame 0, time 0.
            UpdateFrame ();

            studio.targetCamera.targetTexture          = null;
            studio.targetCamera.backgroundColor        = tempCamBgColor;
            RenderTexture.active                       = null;


            // TrimAll rethrows its null-reference exceptions, which the catches below handle;
            // OnEnd still runs.
            TrimAll ();

            // Up to 14 distinct frames result, since repeats are skipped: if sample 3 is both the
            // widest and the tallest, it is listed once. If no sample was captured, every tracker
            // still holds -1, so -1 is the only entry.
            SetRecommendFrame (smpWidthMin.frame);
            SetRecommendFrame (smpWidthMax.frame);
            SetRecommendFrame (smpHeightMin.frame);
            SetRecommendFrame (smpHeightMax.frame);
            SetRecommendFrame (smpXMin.frame);
            SetRecommendFrame (smpXMax.frame);
            SetRecommendFrame (smpYMin.frame);
            SetRecommendFrame (smpYMax.frame);


            SetRecommendFrame (minXBound.frame);
            SetRecommendFrame (maxXBound.frame);
            SetRecommendFrame (minYBound.frame);
            SetRecommendFrame (maxYBound.frame);
            SetRecommendFrame (minZBound.frame);
            SetRecommendFrame (maxZBound.frame);


            // From recommended frames to selected frames.

            foreach (int item in studio.recommendedFrames) {
                studio.selectedFrames.Add (item);
            }
        }
        catch (System.NullReferenceException) { 
            return;
        }
        catch (UnassignedReferenceException) { 
            return;
        }
        catch (System.IndexOutOfRangeException) { 
            return;
        }
        finally {
            if (OnEnd != null) {
                OnEnd ();
            }
        }
    }


    /// <summary>
    /// The defaults reset the model to its starting pose. Null entries in studio.updaters are
    /// skipped.
    /// </summary>
    public void UpdateFrame (int frame = 0, float time = 0.0f)
    {
        studio.targetModel.UpdateModel (frame, time);

        foreach (FrameUpdater fu in studio.updaters) {
            if (fu != null) {
                fu.UpdateFrame (frame, time);
            }
        }
    }


    /// <summary>
    /// Records currFrame as the frame of the new extreme, so it has to be called while currFrame is
    /// the sample being measured.
    /// </summary>
    private void GetMinFrame (ref IntMinAndFrame min, int newValue)
    {
        if (newValue < min.value) {
            min.value = newValue;
            min.frame = currFrame;
        }
    }

    private void GetMaxFrame (ref IntMaxAndFrame max, int newValue)
    {
        if (max.value < newValue) {
            max.value = newValue;
            max.frame = currFrame;
        }
    }


    private void GetMinFrame (ref FloatMinAndFrame min, float newValue)
    {
        if (newValue < min.value) {
            min.value = newValue;
            min.frame = currFrame;
        }
    }

    private void GetMaxFrame (ref FloatMaxAndFrame max, float newValue)
    {
        if (max.value < newValue) {
            max.value = newValue;
            max.frame = currFrame;
        }
    }



    /// <summary>
    /// Pads the shared crop box by 5 pixels on each side where it stays inside the texture, then
    /// crops every stored sample to that box. With resolution 256, a box of 40..139 becomes
    /// 35..144, 110 pixels wide, while a start of 3 stays at 3.
    /// </summary>
    private void TrimAll ()
    {
        try
        {
            int margin = 5;
            if (trimSttX - margin >= 0) {
                trimSttX -= margin;
            }

            if (trimEndX + margin < resolutionX) {
                trimEndX += margin;
            }

            if (trimSttY - margin >= 0) {
                trimSttY -= margin;
            }

            if (trimEndY + margin < resolutionY) {
                trimEndY += margin;
            }


            int trimWidth  = trimEndX - trimSttX + 1;
            int trimHeight = trimEndY - trimSttY + 1;

            for (int i = 0; i < studio.smpDataList.Count; i ++) {
                SpriteBakingStudio.SamplingData smpData = studio.smpDataList[i];

                // Copies the crop pixel by pixel; sample coordinates are offset by the box's
                // start.
                Texture2D newTex = new Texture2D (trimWidth, trimHeight, TextureFormat.RGBA32, false);

                for (int j = 0; j < trimHeight; j ++) {
                    for (int k = 0; k < trimWidth; k ++) {
                        Color col = smpData.tex.GetPixel(trimSttX + k, trimSttY + j);
                        newTex.SetPixel (k, j, col);
                    }
                }

                // Called with the crop's own size, so the result keeps that size, rebuilt through
                // bilinear sampling at pixel centres with mipmaps enabled.
                smpData.tex = ScaleTexture (newTex, trimWidth, trimHeight);
            }
        }
        catch (System.NullReferenceException e) {
            throw e;
        }
        catch (UnassignedReferenceException e) {
            throw e;
        }
    }

    private Texture2D ScaleTexture(Texture2D source, int destWidth, int desetHeight)
    {
        Texture2D result = new Texture2D (destWidth, desetHeight, source.format, true);
        // The result is created with mipmaps, so level 0, the full-size image, is read and
        // written.
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / destWidth);
        float incY = (1.0f / desetHeight);

        for (int px = 0; px < rpixels.Length; px ++) {
            // px runs row by row. With destWidth 100 and desetHeight 100, px 250 is x 50 and y 2,
            // sampled at the pixel centre, u 0.505 and v 0.025.
            rpixels[px] = source.GetPixelBilinear (incX * ((float)(px % destWidth) + 0.5f), incY * (Mathf.Floor(px / destWidth) + 0.5f));
        }

        result.SetPixels (rpixels, 0);
        result.Apply ();

        return result;
    }


    /// <summary>
    /// Appends newFrame unless it is already listed, checking by a linear scan, so the list keeps
    /// first-seen order with no duplicates.
    /// </summary>
    private void SetRecommendFrame (int newFrame)
    {
        for (int i = 0; i < studio.recommendedFrames.Count; i ++) {
            int frame = studio.recommendedFrames [i];
            if (frame == newFrame) {
                return;
            }
        }

        studio.recommendedFrames.Add (newFrame);
    }

}
