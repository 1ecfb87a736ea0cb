/*
 * Shows the pet's energy, happiness, health, hunger and weight as percentages, each with a
 * per-hour rate and the time until it reaches full or empty, plus age, XP and evolution level, and
 * lets buttons change all of them. OnInit binds the UI components, OnEnable seeds the cached
 * previous values and timestamp, Update calls Refresh about once per second, and OnButtonClicked
 * writes straight to Profile.instance.pet. Refresh derives each rate from the change since its
 * previous run over wall-clock time, then stores the current values as the next baseline. The
 * cache fields and m_lastRefresh are therefore shared by every caller of Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

/// <summary>
/// Debug Panel to handle variables related to the pet's stats: energy, happiness, health, hunger and weight.
/// </summary>
public class DebugPanelStatsDisplay : DebugPanelDisplayBase
{
    // Cached references to components
    private DateTime m_lastRefresh;
    // Energy
    private float m_energyPrev;
    /// <summary>
    /// m_energyPrev above holds energy as read at the last Refresh. These three texts show the time
    /// until energy reaches 1 or 0, its rate in percent per hour, and its current value.
    /// </summary>
    private Text m_energyETAText;
    private Text m_energyDeltaText;
    private Text m_energyValueText;

    // Happiness
    private float m_happinessPrev;
    /// <summary>
    /// Same layout as energy: m_happinessPrev is the baseline from the last Refresh.
    /// </summary>
    private Text m_happinessETAText;
    private Text m_happinessDeltaText;
    private Text m_happinessValueText;

    // Health
    private float m_healthPrev;
    private Text m_healthETAText;
    private Text m_healthDeltaText;
    private Text m_healthValueText;

    // Hunger
    private float m_hungerPrev;
    private Text m_hungerETAText;
    private Text m_hungerDeltaText;
    private Text m_hungerValueText;

    // Weight
    private float m_weightPrev;
    private Text m_weightETAText;
    private Text m_weightDeltaText;
    private Text m_weightValueText;

    // Age
    private Text m_ageWeekValueText;
    private Text m_ageDayValueText;
    private Text m_ageHourValueText;
    private Text m_ageBirthdayText;

    // XP
    private Text m_xpValueText;

    // Evolution
    private Button[] m_evolutionLevelButtons;
    /// <summary>
    /// Index i of m_evolutionLevelButtons is the button that jumps to evolution level i, which
    /// OnEnable relies on when it disables the current level. m_evolveButton raises XP to the next
    /// level's requirement.
    /// </summary>
    private Button m_evolveButton;

    /// <summary>
    /// Text colours for a rising rate, a falling rate, and a rate treated as zero. They are applied
    /// to both the delta and the ETA texts.
    /// </summary>
    private static readonly Color32 COLOR_POSITIVE = new Color32(0x43, 0x8b, 0x3d, 0xff);
    private static readonly Color32 COLOR_NEGATIVE = new Color32(0x8b, 0x43, 0x3d, 0xff);
    private static readonly Color32 COLOR_NEUTRAL = new Color32(0x22, 0x2c, 0x37, 0xff);

    /// <summary>
    /// Seconds of wall-clock time between periodic refreshes in Update.
    /// </summary>
    private const float REFRESH_INTERVAL = 1f;

    ///////////////////////////////////////////////////////////////////////////////////////////////
    /// BOILERPLATE                                                                              //
    /////////////////////////////////////////////////////////////////////////////////////////////
    #region boilerplate

    protected override void OnInit()
    {
        // The base initialisation runs before any binding, so whatever the base class sets up is
        // in place first.
        base.OnInit();

        // Every Text and Button field is filled through Utils.BindComponent from the given child
        // name under this transform. Refresh and OnEnable use these fields without null checks.
        Utils.BindComponent(ref m_energyETAText, "EnergyETAText", transform);
        Utils.BindComponent(ref m_energyDeltaText, "EnergyDeltaText", transform);
        Utils.BindComponent(ref m_energyValueText, "EnergyValueText", transform);

        Utils.BindComponent(ref m_happinessETAText, "HappinessETAText", transform);
        Utils.BindComponent(ref m_happinessDeltaText, "HappinessDeltaText", transform);
        Utils.BindComponent(ref m_happinessValueText, "HappinessValueText", transform);

        Utils.BindComponent(ref m_healthETAText, "HealthETAText", transform);
        Utils.BindComponent(ref m_healthDeltaText, "HealthDeltaText", transform);
        Utils.BindComponent(ref m_healthValueText, "HealthValueText", transform);

        Utils.BindComponent(ref m_hungerETAText, "HungerETAText", transform);
        Utils.BindComponent(ref m_hungerDeltaText, "HungerDeltaText", transform);
        Utils.BindComponent(ref m_hungerValueText, "HungerValueText", transform);

        Utils.BindComponent(ref m_weightETAText, "WeightETAText", transform);
        Utils.BindComponent(ref m_weightDeltaText, "WeightDeltaText", transform);
        Utils.BindComponent(ref m_weightValueText, "WeightValueText", transform);

        Utils.BindComponent(ref m_ageWeekValueText, "AgeWeekValueText", transform);
        Utils.BindComponent(ref m_ageDayValueText, "AgeDayValueText", transform);
        Utils.BindComponent(ref m_ageHourValueText, "AgeHourValueText", transform);
        Utils.BindComponent(ref m_ageBirthdayText, "AgeBirthdayText", transform);

        Utils.BindComponent(ref m_xpValueText, "XPValueText", transform);

        // The array holds exactly three buttons, one per evolution level 0 to 2, matching the
        // three EvolutionStage cases in OnButtonClicked.
        m_evolutionLevelButtons = new Button[3];
        Utils.BindComponent(ref m_evolutionLevelButtons[0], "EvolutionStage0Button", transform);
        Utils.BindComponent(ref m_evolutionLevelButtons[1], "EvolutionStage1Button", transform);
        Utils.BindComponent(ref m_evolutionLevelButtons[2], "EvolutionStage2Button", transform);
        Utils.BindComponent(ref m_evolveButton, "EvolveButton", transform);
    }

    /// <summary>
    /// Refresh is throttled rather than run every frame, so each rate is measured over roughly one
    /// second.
    /// </summary>
    public override void Update()
    {
        base.Update();

        // The check uses DateTime.UtcNow, not Unity frame time, so the interval is real time and
        // does not depend on frame rate or Time.timeScale.
        if ((DateTime.UtcNow - m_lastRefresh).TotalSeconds >= REFRESH_INTERVAL) Refresh();
    }

    /// <summary>
    /// OnEnable can run before OnInit has bound the components, so the m_initialized guard prevents
    /// touching unbound fields. In that case the cache keeps whatever values it already had.
    /// </summary>
    public void OnEnable()
    {
        // Not yet initialized
        if (!m_initialized) return;

        // Reset cache
        m_energyPrev = Profile.instance.pet.energy;
        // Seeding the baselines with the current values means the first Refresh after showing the
        // panel sees no change. It does not count everything that happened while the panel was
        // hidden as one huge rate.
        m_happinessPrev = Profile.instance.pet.happiness;
        m_healthPrev = Profile.instance.pet.health;
        m_hungerPrev = Profile.instance.pet.hunger;
        m_weightPrev = Profile.instance.pet.weight;

        // Restarting the clock here pairs with the fresh baselines. The Refresh below then sees an
        // elapsed time near zero and a change of zero, giving neutral rates.
        m_lastRefresh = DateTime.UtcNow;

        // Blend out the active evolution level
        for (int i = 0; i < m_evolutionLevelButtons.Length; i++)
        {
            // The button for the pet's current level is made non-interactable, so only the other
            // levels can be chosen.
            m_evolutionLevelButtons[i].interactable = i != Profile.instance.pet.evolutionLevel;
        }
        // The button is enabled only while a higher level exists. For example, with
        // Evolution.TotalLevels = 3 it is enabled at levels 0 and 1 and disabled at level 2. If
        // the key is missing, the default 0 gives a limit of -1, and the button is never enabled.
        m_evolveButton.interactable = Profile.instance.pet.evolutionLevel < Config.instance.GetValue("Evolution.TotalLevels", 0) - 1;

        // Refresh to sync with game's state
        Refresh();
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////////////////////////
    /// BUTTONS                                                                                  //
    /////////////////////////////////////////////////////////////////////////////////////////////
    #region buttons

    protected override void OnButtonClicked(string name)
    {
        // The local is the same object as Profile.instance, so the cases that use either form
        // write to the same pet.
        var profile = Profile.instance;

        // The name is that of the clicked button. A name matching no case changes nothing.
        switch (name)
        {
            case "EnergyEmptyButton":
                {
                    // Stats are on a 0 to 1 scale shown as 0% to 100%. Empty sets 0 and Fill sets
                    // 1.
                    Profile.instance.pet.energy = 0f;
                }
                break;

            case "EnergyMinusTenButton":
                {
                    // The step 0.1 is ten percentage points, and 0.01 below is one. Stat buttons
                    // do not call Refresh, so the edit appears at the next periodic refresh and
                    // counts as a rate over that interval. For example, +0.1 within 1 s gives 0.1
                    // × 360000 = 36000, clamped to "+999.0%".
                    Profile.instance.pet.energy -= 0.1f;
                }
                break;

            case "EnergyMinusOneButton":
                {
                    Profile.instance.pet.energy -= 0.01f;
                }
                break;

            case "EnergyPlusOneButton":
                {
                    Profile.instance.pet.energy += 0.01f;
                }
                break;

            case "EnergyPlusTenButton":
                {
                    Profile.instance.pet.energy += 0.1f;
                }
                break;

            case "EnergyFillButton":
                {
                    Profile.instance.pet.energy = 1f;
                }
                break;

            case "HappinessEmptyButton":
                {
                    // The happiness, health, hunger and weight buttons below mirror the energy
                    // buttons step for step.
                    Profile.instance.pet.happiness = 0f;
                }
                break;

            case "HappinessMinusTenButton":
                {
                    Profile.instance.pet.happiness -= 0.1f;
                }
                break;

            case "HappinessMinusOneButton":
                {
                    Profile.instance.pet.happiness -= 0.01f;
                }
                break;

            case "HappinessPlusOneButton":
                {
                    Profile.instance.pet.happiness += 0.01f;
                }
                break;

            case "HappinessPlusTenButton":
                {
                    Profile.instance.pet.happiness += 0.1f;
                }
                break;

            case "HappinessFillButton":
                {
                    Profile.instance.pet.happiness = 1f;
                }
                break;

            case "HealthEmptyButton":
                {
                    Profile.instance.pet.health = 0f;
                }
                break;

            case "HealthMinusTenButton":
                {
                    Profile.instance.pet.health -= 0.1f;
                }
                break;

            case "HealthMinusOneButton":
                {
                    Profile.instance.pet.health -= 0.01f;
                }
                break;

            case "HealthPlusOneButton":
                {
                    Profile.instance.pet.health += 0.01f;
                }
                break;

            case "HealthPlusTenButton":
                {
                    Profile.instance.pet.health += 0.1f;
                }
                break;

            case "HealthFillButton":
                {
                    Profile.instance.pet.health = 1f;
                }
                break;

            case "HungerEmptyButton":
                {
                    Profile.instance.pet.hunger = 0f;
                }
                break;

            case "HungerMinusTenButton":
                {
                    Profile.instance.pet.hunger -= 0.1f;
                }
                break;

            case "HungerMinusOneButton":
                {
                    Profile.instance.pet.hunger -= 0.01f;
                }
                break;

            case "HungerPlusOneButton":
                {
                    Profile.instance.pet.hunger += 0.01f;
                }
                break;

            case "HungerPlusTenButton":
                {
                    Profile.instance.pet.hunger += 0.1f;
                }
                break;

            case "HungerFillButton":
                {
                    Profile.instance.pet.hunger = 1f;
                }
                break;

            case "WeightEmptyButton":
                {
                    Profile.instance.pet.weight = 0f;
                }
                break;

            case "WeightMinusTenButton":
                {
                    Profile.instance.pet.weight -= 0.1f;
                }
                break;

            case "WeightMinusOneButton":
                {
                    Profile.instance.pet.weight -= 0.01f;
                }
                break;

            case "WeightPlusOneButton":
                {
                    Profile.instance.pet.weight += 0.01f;
                }
                break;

            case "WeightPlusTenButton":
                {
                    Profile.instance.pet.weight += 0.1f;
                }
                break;

            case "WeightFillButton":
                {
                    Profile.instance.pet.weight = 1f;
                }
                break;

            case "AgeWeekMinusOneButton":
                {
                    // Making the pet younger moves the birthdate later, but never past now, so age
                    // cannot go negative. A pet born 3 days ago that loses a week gets birthdate =
                    // UtcNow, shown as 0w 0d 0h. These age buttons call Refresh at once, so the
                    // age texts update immediately.
                    profile.pet.birthdate = profile.pet.birthdate + TimeSpan.FromDays(7D) > DateTime.UtcNow ? DateTime.UtcNow : profile.pet.birthdate + TimeSpan.FromDays(7D);
                    Refresh();
                }
                break;

            case "AgeDayMinusOneButton":
                {
                    profile.pet.birthdate = profile.pet.birthdate + TimeSpan.FromDays(1D) > DateTime.UtcNow ? DateTime.UtcNow : profile.pet.birthdate + TimeSpan.FromDays(1D);
                    Refresh();
                }
                break;

            case "AgeHourMinusOneButton":
                {
                    profile.pet.birthdate = profile.pet.birthdate + TimeSpan.FromHours(1D) > DateTime.UtcNow ? DateTime.UtcNow : profile.pet.birthdate + TimeSpan.FromHours(1D);
                    Refresh();
                }
                break;

            case "AgeWeekPlusOneButton":
                {
                    // Making the pet older simply moves the birthdate earlier. This has no lower
                    // limit.
                    profile.pet.birthdate -= TimeSpan.FromDays(7D);
                    Refresh();
                }
                break;

            case "AgeDayPlusOneButton":
                {
                    profile.pet.birthdate -= TimeSpan.FromDays(1D);
                    Refresh();
                }
                break;

            case "AgeHourPlusOneButton":
                {
                    profile.pet.birthdate -= TimeSpan.FromHours(1D);
                    Refresh();
                }
                break;

            case "XPEmptyButton":
                {
                    // XP is zeroed without changing the evolution level.
                    profile.pet.xp = 0;
                    Refresh();
                }
                break;

            case "XPFillButton":
                {
                    // XP becomes the requirement of the next level, RequiredXP[level + 1]. For
                    // example, with RequiredXP of length 3 at level 0, xp becomes RequiredXP[1].
                    // At the last index (level ≥ length − 1) XP is left unchanged. Refresh shows
                    // "∞" as the target in the same case.
                    profile.pet.xp = profile.pet.evolutionLevel >= Config.instance.GetArray<int>("Evolution.RequiredXP").Length - 1 ? profile.pet.xp : Config.instance.GetArray<int>("Evolution.RequiredXP")[profile.pet.evolutionLevel + 1];
                    Refresh();
                }
                break;

            case "EvolutionStage0Button":
                {
                    // Jumping to a level resets XP to 0 and sets the level directly. The profile
                    // is saved, the panel refreshed, the game flow restarted, and the debug panel
                    // hidden. The stage 1 and 2 buttons below follow the same sequence.
                    profile.pet.xp = 0;
                    profile.pet.evolutionLevel = 0;
                    // Save runs before Game.StartFlow, so the new level and XP are stored when the
                    // flow starts.
                    Profile.instance.Save();
                    Refresh();
                    Game.StartFlow();
                    DebugPanelController.instance.Hide();
                }
                break;

            case "EvolutionStage1Button":
                {
                    profile.pet.xp = 0;
                    profile.pet.evolutionLevel = 1;
                    Profile.instance.Save();
                    Refresh();
                    Game.StartFlow();
                    DebugPanelController.instance.Hide();
                }
                break;

            case "EvolutionStage2Button":
                {
                    profile.pet.xp = 0;
                    profile.pet.evolutionLevel = 2;
                    Profile.instance.Save();
                    Refresh();
                    Game.StartFlow();
                    DebugPanelController.instance.Hide();
                }
                break;

            case "EvolveButton":
                {
                    // Uses the same XP rule as XPFillButton: the next level's requirement, or
                    // unchanged at the last level. It does not set evolutionLevel itself.
                    profile.pet.xp = profile.pet.evolutionLevel >= Config.instance.GetArray<int>("Evolution.RequiredXP").Length - 1 ? profile.pet.xp : Config.instance.GetArray<int>("Evolution.RequiredXP")[profile.pet.evolutionLevel + 1];
                    Refresh();
                    // Game.StartFlow is called after XP has been raised, then the debug panel is
                    // hidden.
                    Game.StartFlow();
                    DebugPanelController.instance.Hide();
                }
                break;
        }
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////////////////////////
    /// METHODS                                                                                  //
    /////////////////////////////////////////////////////////////////////////////////////////////
    #region methods

    /// <summary>
    /// Updates all variables onscreen.
    /// </summary>
    private void Refresh()
    {
        // Refresh works from the wall-clock time since its previous run, whether that run was
        // periodic, from OnEnable, or after a button.
        var profile = Profile.instance;
        // The elapsed time is read before m_lastRefresh is overwritten on the next line. Swapping
        // the two lines would make it always zero.
        var timeElapsed = (float)(DateTime.UtcNow - m_lastRefresh).TotalSeconds;
        // The timestamp is restarted right away, so two calls in the same instant give timeElapsed
        // = 0 on the second.
        m_lastRefresh = DateTime.UtcNow;

        // Energy
        m_energyValueText.text = string.Format(profile.pet.energy >= 1f ? "{0:0.0}%" : "{0:0.00}%", profile.pet.energy * 100f);

        // The value text above uses one decimal at or above 1 and two below it. For example,
        // 0.4567 shows "45.67%" and 1.0 shows "100.0%". When timeElapsed is 0, this block is
        // skipped to avoid dividing by zero, and the delta and ETA texts keep their previous
        // contents.
        if (timeElapsed > 0f)
        {
            // The rate is the change in the 0 to 1 value per second since the baseline stored by
            // the previous Refresh or by OnEnable.
            float deltaPerSecond = (profile.pet.energy - m_energyPrev) / timeElapsed;
            // Mathf.Approximately treats a near-zero rate as zero. This shows "0.0%" and "---"
            // instead of an enormous time to full or empty.
            if (Mathf.Approximately(0f, deltaPerSecond))
            {
                m_energyDeltaText.color = COLOR_NEUTRAL;
                m_energyDeltaText.text = "0.0%";
                m_energyETAText.color = COLOR_NEUTRAL;
                m_energyETAText.text = "---";
            }
            else
            {
                if (deltaPerSecond > 0f)
                {
                    m_energyDeltaText.color = COLOR_POSITIVE;
                    // deltaPerSecond × 360000 converts to percent per hour (3600 s × 100%). For
                    // example, +0.0001 per second gives "+36.0%". The result is rounded to a 0.1
                    // step and clamped to ±999, so a manual jump cannot widen the text.
                    m_energyDeltaText.text = string.Format("+{0:0.0}%", Mathf.Clamp(Utils.RoundToNearest(deltaPerSecond * 360000f, 0.1f), -999f, 999f));

                    // For a rising value, the ETA is the seconds left to reach 1. For example, 0.5
                    // rising at 0.0001 per second gives 0.5 / 0.0001 = 5000 s.
                    TimeSpan target = TimeSpan.FromSeconds((1f - profile.pet.energy) / deltaPerSecond);

                    m_energyETAText.color = COLOR_POSITIVE;
                    // Below a day the format is hours, minutes and seconds; 5000 s shows as "1h
                    // 23m 20s". From one day up, seconds are dropped, for example "1d 03h 46m".
                    m_energyETAText.text = string.Format(target.Days > 0 ? "{0}d {1:00}h {2:00}m" : "{1}h {2:00}m {3:00}s", target.Days, target.Hours, target.Minutes, target.Seconds);
                }
                else
                {
                    m_energyDeltaText.color = COLOR_NEGATIVE;
                    // No "+" is added here, because the negative number carries its own minus
                    // sign.
                    m_energyDeltaText.text = string.Format("{0:0.0}%", Mathf.Clamp(Utils.RoundToNearest(deltaPerSecond * 360000f, 0.1f), -999f, 999f));

                    // For a falling value, the ETA is the seconds left to reach 0, using the
                    // rate's magnitude. For example, 0.5 falling at 0.0001 per second also gives
                    // 5000 s.
                    TimeSpan target = TimeSpan.FromSeconds(profile.pet.energy / -deltaPerSecond);

                    m_energyETAText.color = COLOR_NEGATIVE;
                    m_energyETAText.text = string.Format(target.Days > 0 ? "{0}d {1:00}h {2:00}m" : "{1}h {2:00}m {3:00}s", target.Days, target.Hours, target.Minutes, target.Seconds);
                }
            }
        }

        // Happiness
        m_happinessValueText.text = string.Format(profile.pet.happiness >= 1f ? "{0:0.0}%" : "{0:0.00}%", profile.pet.happiness * 100f);

        // Happiness uses the same value format, rate, clamp and ETA rules as energy.
        if (timeElapsed > 0f)
        {
            float deltaPerSecond = (profile.pet.happiness - m_happinessPrev) / timeElapsed;
            if (Mathf.Approximately(0f, deltaPerSecond))
            {
                m_happinessDeltaText.color = COLOR_NEUTRAL;
                m_happinessDeltaText.text = "0.0%";
                m_happinessETAText.color = COLOR_NEUTRAL;
                m_happinessETAText.text = "---";
            }
            else
            {
                if (deltaPerSecond > 0f)
                {
                    m_happinessDeltaText.color = COLOR_POSITIVE;
                    m_happinessDeltaText.text = string.Format("+{0:0.0}%", Mathf.Clamp(Utils.RoundToNearest(deltaPerSecond * 360000f, 0.1f), -999f, 999f));

                    TimeSpan target = TimeSpan.FromSeconds((1f - profile.pet.happiness) / deltaPerSecond);

                    m_happinessETAText.color = COLOR_POSITIVE;
                    m_happinessETAText.text = string.Format(target.Days > 0 ? "{0}d {1:00}h {2:00}m" : "{1}h {2:00}m {3:00}s", target.Days, target.Hours, target.Minutes, target.Seconds);
                }
                else
                {
                    m_happinessDeltaText.color = COLOR_NEGATIVE;
                    m_happinessDeltaText.text = string.Format("{0:0.0}%", Mathf.Clamp(Utils.RoundToNearest(deltaPerSecond * 360000f, 0.1f), -999f, 999f));

                    TimeSpan target = TimeSpan.FromSeconds(profile.pet.happiness / -deltaPerSecond);

                    m_happinessETAText.color = COLOR_NEGATIVE;
                    m_happinessETAText.text = string.Format(target.Days > 0 ? "{0}d {1:00}h {2:00}m" : "{1}h {2:00}m {3:00}s", target.Days, target.Hours, target.Minutes, target.Seconds);
                }
            }
        }

        // Health
        m_healthValueText.text = string.Format(profile.pet.health >= 1f ? "{0:0.0}%" : "{0:0.00}%", profile.pet.health * 100f);

        // Health uses the same value format, rate, clamp and ETA rules as energy.
        if (timeElapsed > 0f)
        {
            float deltaPerSecond = (profile.pet.health - m_healthPrev) / timeElapsed;
            if (Mathf.Approximately(0f, deltaPerSecond))
            {
                m_healthDeltaText.color = COLOR_NEUTRAL;
                m_healthDeltaText.text = "0.0%";
                m_healthETAText.color = COLOR_NEUTRAL;
                m_healthETAText.text = "---";
            }
            else
            {
                if (deltaPerSecond > 0f)
                {
                    m_healthDeltaText.color = COLOR_POSITIVE;
                    m_healthDeltaText.text = string.Format("+{0:0.0}%", Mathf.Clamp(Utils.RoundToNearest(deltaPerSecond * 360000f, 0.1f), -999f, 999f));

                    TimeSpan target = TimeSpan.FromSeconds((1f - profile.pet.health) / deltaPerSecond);

                    m_healthETAText.color = COLOR_POSITIVE;
                    m_healthETAText.text = string.Format(target.Days > 0 ? "{0}d {1:00}h {2:00}m" : "{1}h {2:00}m {3:00}s", target.Days, target.Hours, target.Minutes, target.Seconds);
                }
                else
                {
                    m_healthDeltaText.color = COLOR_NEGATIVE;
                    m_healthDeltaText.text = string.Format("{0:0.0}%", Mathf.Clamp(Utils.RoundToNearest(deltaPerSecond * 360000f, 0.1f), -999f, 999f));

                    TimeSpan target = TimeSpan.FromSeconds(profile.pet.health / -deltaPerSecond);

                    m_healthETAText.color = COLOR_NEGATIVE;
                    m_healthETAText.text = string.Format(target.Days > 0 ? "{0}d {1:00}h {2:00}m" : "{1}h {2:00}m {3:00}s", target.Days, target.Hours, target.Minutes, target.Seconds);
                }
            }
        }

        // Hunger
        m_hungerValueText.text = string.Format(profile.pet.hunger >= 1f ? "{0:0.0}%" : "{0:0.00}%", profile.pet.hunger * 100f);

        // Hunger uses the same value format, rate, clamp and ETA rules as energy.
        if (timeElapsed > 0f)
        {
            float deltaPerSecond = (profile.pet.hunger - m_hungerPrev) / timeElapsed;
            if (Mathf.Approximately(0f, deltaPerSecond))
            {
                m_hungerDeltaText.color = COLOR_NEUTRAL;
                m_hungerDeltaText.text = "0.0%";
                m_hungerETAText.color = COLOR_NEUTRAL;
                m_hungerETAText.text = "---";
            }
            else
            {
                if (deltaPerSecond > 0f)
                {
                    m_hungerDeltaText.color = COLOR_POSITIVE;
                    m_hungerDeltaText.text = string.Format("+{0:0.0}%", Mathf.Clamp(Utils.RoundToNearest(deltaPerSecond * 360000f, 0.1f), -999f, 999f));

                    TimeSpan target = TimeSpan.FromSeconds((1f - profile.pet.hunger) / deltaPerSecond);

                    m_hungerETAText.color = COLOR_POSITIVE;
                    m_hungerETAText.text = string.Format(target.Days > 0 ? "{0}d {1:00}h {2:00}m" : "{1}h {2:00}m {3:00}s", target.Days, target.Hours, target.Minutes, target.Seconds);
                }
                else
                {
                    m_hungerDeltaText.color = COLOR_NEGATIVE;
                    m_hungerDeltaText.text = string.Format("{0:0.0}%", Mathf.Clamp(Utils.RoundToNearest(deltaPerSecond * 360000f, 0.1f), -999f, 999f));

                    TimeSpan target = TimeSpan.FromSeconds(profile.pet.hunger / -deltaPerSecond);

                    m_hungerETAText.color = COLOR_NEGATIVE;
                    m_hungerETAText.text = string.Format(target.Days > 0 ? "{0}d {1:00}h {2:00}m" : "{1}h {2:00}m {3:00}s", target.Days, target.Hours, target.Minutes, target.Seconds);
                }
            }
        }

        // Weight
        m_weightValueText.text = string.Format(profile.pet.weight >= 1f ? "{0:0.0}%" : "{0:0.00}%", profile.pet.weight * 100f);

        // Weight uses the same value format, rate, clamp and ETA rules as energy. Full is 1 and
        // empty is 0, like the other stats.
        if (timeElapsed > 0f)
        {
            float deltaPerSecond = (profile.pet.weight - m_weightPrev) / timeElapsed;
            if (Mathf.Approximately(0f, deltaPerSecond))
            {
                m_weightDeltaText.color = COLOR_NEUTRAL;
                m_weightDeltaText.text = "0.0%";
                m_weightETAText.color = COLOR_NEUTRAL;
                m_weightETAText.text = "---";
            }
            else
            {
                if (deltaPerSecond > 0f)
                {
                    m_weightDeltaText.color = COLOR_POSITIVE;
                    m_weightDeltaText.text = string.Format("+{0:0.0}%", Mathf.Clamp(Utils.RoundToNearest(deltaPerSecond * 360000f, 0.1f), -999f, 999f));

                    TimeSpan target = TimeSpan.FromSeconds((1f - profile.pet.weight) / deltaPerSecond);

                    m_weightETAText.color = COLOR_POSITIVE;
                    m_weightETAText.text = string.Format(target.Days > 0 ? "{0}d {1:00}h {2:00}m" : "{1}h {2:00}m {3:00}s", target.Days, target.Hours, target.Minutes, target.Seconds);
                }
                else
                {
                    m_weightDeltaText.color = COLOR_NEGATIVE;
                    m_weightDeltaText.text = string.Format("{0:0.0}%", Mathf.Clamp(Utils.RoundToNearest(deltaPerSecond * 360000f, 0.1f), -999f, 999f));

                    TimeSpan target = TimeSpan.FromSeconds(profile.pet.weight / -deltaPerSecond);

                    m_weightETAText.color = COLOR_NEGATIVE;
                    m_weightETAText.text = string.Format(target.Days > 0 ? "{0}d {1:00}h {2:00}m" : "{1}h {2:00}m {3:00}s", target.Days, target.Hours, target.Minutes, target.Seconds);
                }
            }
        }

        // Age
        var age = DateTime.UtcNow - profile.pet.birthdate;

        // Age is split from whole days plus the hour part. For example, 10 days 5 hours shows
        // "1w", "3d" and "5h". Minutes are not shown.
        m_ageWeekValueText.text = string.Format("{0}w", age.Days / 7);
        m_ageDayValueText.text = string.Format("{0}d", age.Days % 7);
        m_ageHourValueText.text = string.Format("{0}h", age.Hours);
        // The invariant culture keeps the date layout fixed whatever the device locale. The
        // birthdate is printed as stored, with no time-zone conversion.
        m_ageBirthdayText.text = profile.pet.birthdate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        // XP
        m_xpValueText.text = string.Format("{0}/{1}", profile.pet.xp, profile.pet.evolutionLevel >= Config.instance.GetArray<int>("Evolution.RequiredXP").Length - 1 ? "∞" : Config.instance.GetArray<int>("Evolution.RequiredXP")[profile.pet.evolutionLevel + 1].ToString());

        // Final touches
        m_energyPrev = profile.pet.energy;
        // Storing the new baselines must come after every rate above is computed. These values,
        // together with m_lastRefresh from the top of this method, are what the next Refresh
        // measures against.
        m_happinessPrev = profile.pet.happiness;
        m_healthPrev = profile.pet.health;
        m_hungerPrev = profile.pet.hunger;
        m_weightPrev = profile.pet.weight;
    }
    #endregion
}
