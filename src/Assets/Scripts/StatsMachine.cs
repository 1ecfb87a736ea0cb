/*
 * Shows the pet's five stats as liquid tubes. OnInit creates one Tube per Stat and places two
 * weight markers from Config thresholds given as percentages. Each Update feeds the current
 * Profile pet values to the tubes, which ease toward them. The first time the machine deactivates,
 * it opens its progress gate and saves the profile.
 */
using UnityEngine;

public class StatsMachine : TeleporterActivatedMachine
{
    /// <summary>
    /// Wraps one liquid child transform. Its level drops from the bound start position by up to
    /// FILL_OFFSET as the shown value falls.
    /// </summary>
    private class Tube
    {
        public Transform transform;
        public Vector3 originalPosition;
        public float displayedValue;
        public float smoothingVelocity;

        public Tube(Transform parent, string name)
        {
            Utils.BindTransform(ref transform, name, parent);
            originalPosition = transform.localPosition;

            displayedValue = 0f;
            smoothingVelocity = 0f;
        }

        public void Update(float val)
        {
            // Input is clamped to [0, 1] and approached with 0.25 s of smoothing. A value of 1
            // sits at the start position, 0 sits 0.904 below, and 0.5 settles 0.452 lower.
            displayedValue = Mathf.SmoothDamp(displayedValue, Mathf.Clamp01(val), ref smoothingVelocity, FILL_SPEED);
            transform.localPosition = originalPosition + FILL_OFFSET * (1f - displayedValue);
        }
    }

    enum Stat
    {
        ENERGY = 0,
        HAPPINESS = 1,
        HUNGER = 2,
        HEALTH = 3,
        WEIGHT = 4,
        NUM,
    }

    private Tube[] m_tubes;
    private Transform m_overweightMarker;
    private Transform m_underweightMarker;

    const float FILL_SPEED = 0.25f;
    static readonly Vector3 FILL_OFFSET = new Vector3(0, -0.904f, 0);

    public const string PROGRESS_GATE_ID = "stats-machine";

    // DERIVED METHODS
    override protected void OnInit()
    {
        // Stat values double as array indices, so NUM sizes the array to five, one slot per tube.
        m_tubes = new Tube[(int)Stat.NUM];

        m_tubes[(int)Stat.ENERGY] = new Tube(transform, "Liquid_01_Low");
        m_tubes[(int)Stat.HAPPINESS] = new Tube(transform, "Liquid_02_Low");
        m_tubes[(int)Stat.HUNGER] = new Tube(transform, "Liquid_03_Low");
        m_tubes[(int)Stat.HEALTH] = new Tube(transform, "Liquid_04_Low");
        m_tubes[(int)Stat.WEIGHT] = new Tube(transform, "Liquid_05_Low");

        Utils.BindTransform(ref m_underweightMarker, "Marker_01_Low", transform);
        Utils.BindTransform(ref m_overweightMarker, "Marker_02_Low", transform);

        // Uses the same scale as the tubes. A threshold of 20 moves the marker 0.8 × FILL_OFFSET,
        // about 0.723 down, level with a tube showing 0.2.
        m_underweightMarker.localPosition += FILL_OFFSET * (1f - Config.instance.GetValue<float>("Stats.Weight.UnderweightThreshold") / 100f);
        m_overweightMarker.localPosition += FILL_OFFSET * (1f - Config.instance.GetValue<float>("Stats.Weight.OverweightThreshold") / 100f);
    }

    override public void Update()
    {
        base.Update();

        m_tubes[(int)Stat.ENERGY].Update(Profile.instance.pet.energy);
        m_tubes[(int)Stat.HAPPINESS].Update(Profile.instance.pet.happiness);
        m_tubes[(int)Stat.HUNGER].Update(Profile.instance.pet.hunger);
        m_tubes[(int)Stat.HEALTH].Update(Profile.instance.pet.health);
        m_tubes[(int)Stat.WEIGHT].Update(Profile.instance.pet.weight);
    }

    override protected void OnButtonClicked(string name)
    {
    }

    override protected void OnDeactivated()
    {
        // The check keeps the save to the first deactivation only. Later ones leave the profile
        // untouched.
        if (!Profile.instance.progressGates.IsOpen(PROGRESS_GATE_ID))
        {
            Profile.instance.progressGates.SetOpen(PROGRESS_GATE_ID, true);
            Profile.instance.Save();
        }
    }
}
