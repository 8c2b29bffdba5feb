/*
 * Drives the playback UI: a slider whose value is replay time in milliseconds, speed buttons plus
 * a result button, a stop button and a time label. Any change to the slider, by hand or from
 * Update while playing, calls SetTime on the parent LogPlayback, and every Update calls Dispatch
 * so queued events play out one recorded frame per rendered frame. LogPlayback.Rebuild calls
 * InitComponents to generate the speed buttons and Start wires them. Show detaches the control
 * from the screen when visible, reattaches it when hidden, and resets playback state.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LogPlaybackControl : MonoBehaviour
{
    private LogPlayback _logPlayback;
    /// <summary>
    /// The cache matters: Show(true) detaches this object, after which a parent lookup finds
    /// nothing; Show(false) in LogPlayback.Start fills it while still attached.
    /// </summary>
    public LogPlayback logPlayback { get { return _logPlayback = _logPlayback ? _logPlayback : GetComponentInParent<LogPlayback>(); } }

    private Slider _slider;
    /// <summary>
    /// The listener is added once, on first access.
    /// </summary>
    public Slider slider
    {
        get
        {
            if (!_slider)
            {
                _slider = GetComponentInChildren<Slider>(true);
                _slider.onValueChanged.AddListener((float val) =>
                {
                    logPlayback.SetTime((int)val);
                });
            }
            return _slider;
        }
    }

    private float startTime;
    private bool playing;

    public Button btnStop;
    public Button btnResult;

    public List<Button> playButtons = new List<Button>();

    public TextMeshProUGUI textTime;

    Transform playbackButtonPanel;

    public void InitComponents()
    {
        playbackButtonPanel = Utils.GetChildComponentByName<Transform>(this, "PlaybackButtonPanel", true);
        var playButtonTemplate = playbackButtonPanel.GetComponentInChildren<Button>().gameObject;
        playButtonTemplate.transform.SetParent(null);
        Utils.RemoveAllChildren(playbackButtonPanel);
        playButtons = new List<Button>();
        // Each button's name holds its speed factor, which Start parses back.
        foreach (var f in new float[] { 1, 2, 4, 8, 16 })
        {
            var newBtn = Instantiate(playButtonTemplate).GetComponentInChildren<Button>();
            newBtn.transform.SetParent(playbackButtonPanel);
            newBtn.GetComponentInChildren<TextMeshProUGUI>().text = "Play x" + f;
            newBtn.name = "" + f;
            playButtons.Add(newBtn);
        }
        // The result button joins the list so Start wires it the same way, at speed 100.
        playButtons.Add(btnResult);
        DestroyImmediate(playButtonTemplate);
    }

    private void Start()
    {
        foreach (var btn in playButtons)
        {
            Utils.SetButtonClickAction(btn, () =>
            {
                if (btn == btnResult)
                {
                    this.speedFactor = 100;
                }
                else
                {
                    float.TryParse(btn.name, out speedFactor);
                }

                LogPlayback.wantsResultPanel = btn == btnResult;

                // Pressing play at the end restarts from 0.
                if (slider.value >= slider.maxValue)
                {
                    slider.value = 0;
                }
                // Shifts startTime back so play continues from the current position: at 3000 ms
                // and speed 2 it is now minus 1.5 s, and Update computes 1.5 * 1000 * 2 = 3000.
                startTime = Time.time - logPlayback.curTimeMillis / 1000f / speedFactor;
                playing = true;
            });
        }

        btnStop = Utils.GetChildComponentByName<Button>(this, "Stop", false);
        Utils.SetButtonClickAction(btnStop, StopPlayback);
    }

    private float speedFactor = 1;

    private void StopPlayback()
    {
        playing = false;
    }

    public void Show(bool show)
    {
        transform.SetParent(show ? null : logPlayback.transform);
        gameObject.SetActive((show));
        startTime = 0;
        slider.value = 0;
        playing = false;
        firstFrame = true;
    }

    bool firstFrame;

    /// <summary>
    /// On the first LateUpdate after Show, clears the speech bubble and jumps to the "startPlaying"
    /// offset; setting the slider value triggers SetTime.
    /// </summary>
    private void LateUpdate()
    {
        if (firstFrame)
        {
            firstFrame = false;
            SpeechBubble.SetText(null, -1);
            slider.value = logPlayback.GetStartPlayingOffset();
        }
    }

    void Update()
    {
        btnResult.interactable = logPlayback.hasResult;

        if (playing)
        {
            // Elapsed real time scaled by speed; once it reaches the slider's maximum, playback
            // stops.
            slider.value = (Time.time - startTime) * 1000 * speedFactor;

            if (slider.value >= slider.maxValue)
            {
                StopPlayback();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Show(false);
        }
        textTime.text = string.Format("{0:0.00} s", slider.value / 1000);

        // Called whether playing or not, so events queued by a manual seek still play out.
        logPlayback.Dispatch();
    }
}
