using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Pause overlay driven by LevelManager.instance.m_paused. Opening and closing both run through
/// pauseGame, which toggles the paused flag and time scale rather than setting them.
/// </summary>
public class InGameMenu : MonoBehaviour
{
    public tk2dSprite black, pause, bg, reset, resume, mainmenu;
    Menu menu;
    Tween showTween;

    void Start()
    {
        gameObject.AddComponent<Menu>();
        menu = gameObject.GetComponent<Menu>();

        menu.addToOptions("RESUME", resume);
        menu.addToOptions("RESET SCENE", reset);
        menu.addToOptions("MAIN MENU", mainmenu);
    }

    public void show(float a_time)
    {
        // showTween is non-null while a show or hide is running, so a second call during a
        // transition is ignored.
        if (showTween != null)
            return;

        LevelManager.instance.fadeBusToVolume("LadderBus", 0.0f, a_time);

        // Only the overlay tween calls pauseGame on completion, so time freezes after the fade
        // ends.
        showTween = DOTween.To(() => black.color,
            x => black.color = x, new Color(0, 0, 0, 0.5f),
            a_time).SetEase(Ease.Linear).OnComplete(pauseGame);

        DOTween.To(() => pause.color, x => pause.color = x,
            LevelManager.spriteColor(pause, false),
            a_time).SetEase(Ease.Linear);
        DOTween.To(() => bg.color, x => bg.color = x,
            LevelManager.spriteColor(bg, false),
            a_time).SetEase(Ease.Linear);
        DOTween.To(() => reset.color, x => reset.color = x,
            LevelManager.spriteColor(reset, false),
            a_time).SetEase(Ease.Linear);
        DOTween.To(() => resume.color, x => resume.color = x,
            LevelManager.spriteColor(resume, false),
            a_time).SetEase(Ease.Linear);
        DOTween.To(() => mainmenu.color, x => mainmenu.color = x,
            LevelManager.spriteColor(mainmenu, false),
            a_time).SetEase(Ease.Linear);

        TiltShiftHdr blur = LevelManager.instance.camera().GetComponent<TiltShiftHdr>();
        // When the blur component is missing or isOsfPlaying is true, the method returns here and
        // skips only the blur tween, because the sprite fades above have already started.
        if (blur == null || LevelManager.instance.isOsfPlaying()) return;
        DOTween.To(() => blur.blurArea,
            x => blur.blurArea = x, 15.0f,
            a_time).SetEase(Ease.Linear);
    }
    
    public void hide(float a_time)
    {
        // A transition that is still running blocks hide, so input that arrives during a fade does
        // nothing.
        if (showTween != null)
            return;
        LevelManager.instance.fadeBusToVolume("LadderBus", 1.0f, a_time);
        // Unpauses at the start of the fade, so the fade-out tweens play with a time scale of 1.
        pauseGame();

        DOTween.To(() => black.color, x => black.color = x,
            LevelManager.spriteColor(black, true),
            a_time).SetEase(Ease.Linear);
        DOTween.To(() => pause.color, x => pause.color = x,
            LevelManager.spriteColor(pause, true),
            a_time).SetEase(Ease.Linear);
        DOTween.To(() => reset.color, x => reset.color = x,
            LevelManager.spriteColor(reset, true),
            a_time).SetEase(Ease.Linear);
        DOTween.To(() => resume.color, x => resume.color = x,
            LevelManager.spriteColor(resume, true),
            a_time).SetEase(Ease.Linear);
        DOTween.To(() => mainmenu.color, x => mainmenu.color = x,
            LevelManager.spriteColor(mainmenu, true),
            a_time).SetEase(Ease.Linear);

        // The bg tween is the one that is tracked, and on completion it clears the guard and turns
        // input back on.
        showTween = DOTween.To(() => bg.color, x => bg.color = x,
            LevelManager.spriteColor(bg, true),
            a_time).SetEase(Ease.Linear).OnComplete(() => {
                showTween = null;
                PavilionInput.input_binding.ClearInputState();
                PavilionInput.input_binding.Enabled = true;
            });

        TiltShiftHdr blur = LevelManager.instance.camera().GetComponent<TiltShiftHdr>();

        
        // As in show, this return skips both the blur restore and fadeInRainOverlay.
        if (blur == null || LevelManager.instance.isOsfPlaying()) return;
        DOTween.To(() => blur.blurArea,
            x => blur.blurArea = x, (float)LevelManager.instance.m_baseBlur,
            a_time).SetEase(Ease.Linear);
        
        LevelManager.instance.fadeInRainOverlay();
    }

    public void pauseGame()
    {
        // Clearing the guard here lets hide run once the show fade has finished.
        showTween = null;
        LevelManager.instance.m_paused = !LevelManager.instance.m_paused;
        if (!LevelManager.instance.m_paused)
        {
            menu.setOptionAlpha(menu.current_menu_id, 0.0f);
        }
        else
        {
            menu.setOptionAlpha(menu.current_menu_id, 1.0f);
        }
        // Time.timeScale is flipped independently of m_paused, so both must change together on
        // every path.
        if (Time.timeScale == 0.0f)
            Time.timeScale = 1.0f;
        else
            Time.timeScale = 0.0f;
    }
    
    void Update()
    {
        if (!LevelManager.instance.m_paused)
            return;

        if(PavilionInput.BumperLeft.WasPressed)
        {
            // Input is switched off before the level lookup, and it is not switched back on when
            // info is null.
            PavilionInput.input_binding.Enabled = false;
            LevelInfo info = LevelManager.instance.getLevelInfoTo(Application.loadedLevelName, Save.GetString("door", String.Empty));
            if (info != null)
            {
                hide(0.50f);
                LevelManager.instance.nextLevel(info.past_level, info.past_start_tile, true);
            }
        }
        
        if(PavilionInput.BumperRight.WasPressed)
        {
            PavilionInput.input_binding.Enabled = false;
            hide(0.50f);
            // A known next-level door is used first, but never in the demo. Otherwise the next
            // level is looked up from the current door.
            if (LevelManager.instance.m_nextLevelDoor != string.Empty && !MenuManager.isDemo)
            {
                Save.SetString("lastSceneDoor", Save.GetString("door", string.Empty));
                Save.SetString("door", LevelManager.instance.m_nextLevelDoor);
                LevelManager.instance.nextLevel(LevelManager.instance.m_nextLevel, string.Empty, true);
            }
            else
            {
                // The scene "a1_ritual" always looks up from the "start" tile instead of the saved
                // door.
                LevelInfo info = LevelManager.instance.getLevelInfoFrom(Application.loadedLevelName, Application.loadedLevelName == "a1_ritual" ? "start" : Save.GetString("door", String.Empty));
                if (info != null)
                {
                    Save.SetString("door", info.current_start_tile);
                    LevelManager.instance.nextLevel(info.current_level, string.Empty, true);
                }
            }
        }
        
        if (PavilionInput.Activate.WasPressed || Input.GetKeyDown(KeyCode.Return))
        {
            PavilionInput.input_binding.ClearInputState();
            PavilionInput.input_binding.Enabled = false;
            // The option indices follow the order used in Start: 0 resume, 1 reset scene, 2 main
            // menu.
            if (menu.current_menu_id == 0)
            {
                hide(0.50f);
            }
            else if (menu.current_menu_id == 1)
            {
                hide(0.50f);
                Debug.Log("Restart Level");
                LevelManager.instance.restartLevel();
            }
            else if (menu.current_menu_id == 2)
            {
                hide(0.50f);
                LevelManager.instance.goMainMenu();
            }
        }
    }
}
