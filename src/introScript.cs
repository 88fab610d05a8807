/*
 * Runs the opening screen: it records debug and start-door settings, then either loads start_level
 * at once or plays a controller prompt while that level loads in the background. In prompt mode,
 * fadeOut and fadeIn pulse the stick and button sprites. Update reacts once to the first stick
 * movement and once to the first Activate press. The second of those inputs starts a fade that
 * ends by letting the preloaded scene activate. loader exists only in prompt mode, which is why
 * Update returns early otherwise.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;
using DG.Tweening;

public class introScript : MonoBehaviour
{
    public tk2dSprite pavilion, stick, button, controller, button_feedback, stick_feedback, black;

    public string start_level = string.Empty;
    public string start_door = string.Empty;
    public bool debug_mode;
    public string debug_mode_layer = string.Empty;
    public bool controller_intro;
    Tweener black_tween, button_tween, stick_tween;
    bool active_x, active_stick;
    AsyncOperation loader;

	/// <summary>
	/// Starts at -1, below any progress value, so the first prompt-mode Update logs progress.
	/// </summary>
	float loader_prog = -1;

    /// <summary>
    /// Encodes value as UTF-8 and writes it at the stream's current position. GetBytes adds no
    /// byte-order mark, even though the encoder was created with one enabled.
    /// </summary>
    public static void AddText(FileStream fs, string value)
    {
        Debug.Log("Saving text file " + value);
        byte[] info = new UTF8Encoding(true).GetBytes(value);
        fs.Write(info, 0, info.Length);
    }

    void Start()
    {
        UnityEngine.Cursor.visible = false;

        Save.DeleteAll();

        // Convert.ToInt32 stores debug_mode as 1 or 0.
        Save.SetInt("debug_mode", Convert.ToInt32(debug_mode));
        Save.SetString("debug_mode_layer", debug_mode_layer);

        // An empty start_door writes no door entry.
        if (start_door.Length > 0)
        {
            Save.SetString("door", start_door);
        }

        if (!controller_intro)
        {
            // Without the prompt, the level loads synchronously, and the prompt sprites only get
            // their spriteColor(..., true) colour.
            Application.LoadLevel(start_level);
            stick.color = LevelManager.spriteColor(stick, true);
            button.color = LevelManager.spriteColor(button, true);
            stick_feedback.color = LevelManager.spriteColor(stick_feedback, true);
            button_feedback.color = LevelManager.spriteColor(button_feedback, true);
            controller.color = LevelManager.spriteColor(controller, true);
        }
        else
        {
            // Activation is held back so loading can continue while the prompt plays; only
            // startGame or activateScene release it.
            loader = Application.LoadLevelAsync(start_level);
            loader.allowSceneActivation = false;

            stick_feedback.color = LevelManager.spriteColor(stick_feedback, true);
            button_feedback.color = LevelManager.spriteColor(button_feedback, true);
            black.color = LevelManager.spriteColor(black, true);

            // Starts the stick and button prompt pulse; fadeIn and fadeOut then chain through the
            // stick tween's OnComplete, or the button tween's once the stick has been used.
            fadeOut();

            GameObject audioManager = GameObject.FindGameObjectWithTag("AudioManager");
            audioManager.transform.position = tk2dCamera.Instance.transform.position;
        }
    }

    public void fadeOut()
    {
        if (!active_stick)
        {
            // Each half of the pulse lasts 1 second and tweens linearly toward the spriteColor
            // variant for true here and false in fadeIn.
            stick_tween = DOTween.To(() => stick.color, x => stick.color = x, LevelManager.spriteColor(stick, true), 1f).SetEase(Ease.Linear).OnComplete(fadeIn);
        }

        if (!active_x)
        {
            // The button tween only continues the loop once the stick tween has stopped.
            button_tween = DOTween.To(() => button.color, x => button.color = x, LevelManager.spriteColor(button, true), 1f).SetEase(Ease.Linear).OnComplete(() => { if (active_stick) fadeIn(); });
        }
    }

    public void fadeIn()
    {
        if (!active_stick)
        {
            stick_tween = DOTween.To(() => stick.color, x => stick.color = x, LevelManager.spriteColor(stick, false), 1f).SetEase(Ease.Linear).OnComplete(fadeOut);
        }

        if (!active_x)
        {
            button_tween = DOTween.To(() => button.color, x => button.color = x, LevelManager.spriteColor(button, false), 1f).SetEase(Ease.Linear).OnComplete(() => { if (active_stick) fadeOut(); });
        }
    }

    public void startGame()
    {
        loader.allowSceneActivation = true;
        black_tween = null;
    }

    public void activateScene()
    {
        loader.allowSceneActivation = true;
    }

    void Update()
    {
        if (!controller_intro)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        // Logs only when progress has changed since the last frame; while activation is held back,
        // Unity stops progress at 0.9.
        if (loader_prog != loader.progress)
        {
            Debug.Log(loader.progress);
            loader_prog = loader.progress;
        }

        // The active_x flag limits this block to the first press. Killing button_tween keeps its
        // OnComplete from continuing the pulse, and the button then fades to its false-variant
        // colour.
        if (!active_x && PavilionInput.Activate.WasPressed)
        {
            active_x = true;
            LevelManager.instance.playSound("light2");
            button_tween.Kill();
            DOTween.To(() => button.color, x => button.color = x, LevelManager.spriteColor(button, false), 1f).SetEase(Ease.Linear);
            // The feedback sprite snaps to its false variant, then tweens back to the true variant
            // while doubling in scale over 1 second.
            button_feedback.color = LevelManager.spriteColor(button_feedback, false);
            DOTween.To(() => button_feedback.color, x => button_feedback.color = x, LevelManager.spriteColor(button_feedback, true), 1f).SetEase(Ease.Linear);
            DOTween.To(() => button_feedback.transform.localScale, x => button_feedback.transform.localScale = x, new Vector3(2f, 2f, 2f), 1f).SetEase(Ease.Linear);
            
            // Whichever input arrives second starts the exit: the pavilion sprite drops 600 units
            // over 2 seconds while fading, and the 4-second black fade ends in startGame. If both
            // inputs arrive in the same frame, active_stick is still false here, so only the stick
            // block below starts the exit.
            if (active_stick)
            {
                pavilion.transform.DOMove(new Vector3(pavilion.transform.position.x, pavilion.transform.position.y - 600, pavilion.transform.position.z), 2f).SetEase(Ease.Linear);
                DOTween.To(() => pavilion.color, x => pavilion.color = x, LevelManager.spriteColor(pavilion, true), 2f).SetEase(Ease.Linear);
                black_tween = DOTween.To(() => black.color, x => black.color = x, LevelManager.spriteColor(black, false), 4f).SetEase(Ease.Linear).OnComplete(startGame);
            }
        }

        Vector2 left_stick = PavilionInput.Stick.Value;

        // Any nonzero deflection counts. After stick_tween is killed, the button tween's
        // OnComplete carries the pulse until Activate is pressed.
        if (!active_stick && left_stick.magnitude > 0)
        {
            active_stick = true;
            LevelManager.instance.playSound("light2");
            stick_tween.Kill();
            DOTween.To(() => stick.color, x => stick.color = x, LevelManager.spriteColor(stick, false), 1f).SetEase(Ease.Linear);
            stick_feedback.color = LevelManager.spriteColor(stick_feedback, false);
            DOTween.To(() => stick_feedback.color, x => stick_feedback.color = x, LevelManager.spriteColor(stick_feedback, true), 1f).SetEase(Ease.Linear);
            DOTween.To(() => stick_feedback.transform.localScale, x => stick_feedback.transform.localScale = x, new Vector3(2f, 2f, 2f), 1f).SetEase(Ease.Linear);

            
            if (active_x)
            {
                pavilion.transform.DOMove(new Vector3(pavilion.transform.position.x, pavilion.transform.position.y - 600, pavilion.transform.position.z), 2f).SetEase(Ease.Linear);
                DOTween.To(() => pavilion.color, x => pavilion.color = x, LevelManager.spriteColor(pavilion, true), 2f).SetEase(Ease.Linear);
                black_tween = DOTween.To(() => black.color, x => black.color = x, LevelManager.spriteColor(black, false), 4f).SetEase(Ease.Linear).OnComplete(startGame);
            }
        }
    }
}
