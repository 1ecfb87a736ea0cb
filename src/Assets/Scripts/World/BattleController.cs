/*
 * Runs one battle as a timed state machine: Init binds the two child BattlePets and starts the
 * initial delay, and Update then counts time and moves the states along. After the 2 s delay, and
 * every 1.5 s after that, Step picks which pet advances, with odds drawn from the two powers in
 * the profile. When the advancer reaches Battle.PositionCount, End saves the result and the next
 * enemy to the profile. The 1.5 s ending then runs before done turns true.
 */
using UnityEngine;

// Runs a battle between the player's pet and the enemy: at each step one pushes the other back a
// place, drawn from their powers, until one is pushed Battle.PositionCount places back.
public class BattleController : MonoBehaviour
{
	public class BattleStats
	{
		public bool victory;
	}

	private enum State
	{
		INITIAL_DELAY,
		FIGHTING,
		ENDING,
		DONE
	}

	/// <summary>
	/// Indexed by (int)State, so this order must match the enum.
	/// </summary>
	private static readonly float[] STATE_DURATION = new float[]{
		2.0f,	// INITIAL_DELAY
		1.5f,	// FIGHTING, between steps
		1.5f,	// ENDING
		0.0f	// DONE
	};

	private State m_state;
	private float m_timer;

	private BattlePet m_pet;
	private BattlePet m_enemy;

	public BattleStats stats { get; private set; }

	public bool done
	{
		get
		{
			return m_state == State.DONE;
		}
	}

	public void Init()
	{
		Utils.BindComponent<BattlePet>(ref m_pet, "PlayerPet", transform);
		Utils.BindComponent<BattlePet>(ref m_enemy, "EnemyPet", transform);

		m_pet.Init(Side.PLAYER);
		m_enemy.Init(Side.ENEMY);

		stats = new BattleStats();

		SetState(State.INITIAL_DELAY);
	}

	public void Update()
	{
		// Until Init has created stats the controller stays idle, so a controller that is never
		// initialized does nothing.
		if (stats == null)
		{
			return;
		}

		m_timer += Time.deltaTime;

		switch (m_state)
		{
			case State.INITIAL_DELAY:
			case State.FIGHTING:
				// After the first step, Step always sets FIGHTING again, which resets the timer
				// and paces the steps 1.5 s apart.
				if (m_timer >= STATE_DURATION[(int)m_state])
				{
					Step();
				}
				break;

			case State.ENDING:
				if (m_timer >= STATE_DURATION[(int)m_state])
				{
					SetState(State.DONE);
				}
				break;
		}
	}

	private void Step()
	{
		float petPower = Profile.instance.pet.power;
		float enemyPower = Profile.instance.battle.enemyPower;
		// Pet 30 against enemy 10 gives a 0.75 chance that the pet advances; when both powers are
		// 0 the odds are even.
		float chance = (petPower + enemyPower > 0.0f) ? petPower / (petPower + enemyPower) : 0.5f;

		BattlePet advancer = (Random.value < chance) ? m_pet : m_enemy;
		advancer.Advance(advancer == m_pet ? m_enemy : m_pet);

		int positionCount = Config.instance.GetValue<int>("Battle.PositionCount", 0);
		Debug.LogFormat("BattleController: {0} advances to {1}/{2}", advancer.side, advancer.position, positionCount);

		// Advance moves the two positions in opposite directions, so their sum stays 0. If
		// positionCount is 0 or less, the first advancer (position 1) wins at once.
		if (advancer.position >= positionCount)
		{
			End(advancer == m_pet);
		}
		else
		{
			SetState(State.FIGHTING);
		}
	}

	// Writes the result and the next battle into the profile.
	private void End(bool victory)
	{
		stats.victory = victory;

		ProfileBattle battle = Profile.instance.battle;
		battle.victory = victory;
		battle.date = System.DateTime.UtcNow.AddHours(Config.instance.GetValue<float>("Battle.CooldownHours", 0.0f));
		// With pet power 50, the next enemy gets between 40 and 60.
		battle.enemyPower = Profile.instance.pet.power * Random.Range(0.8f, 1.2f);
		battle.enemySkin = string.Empty;
		battle.enemyPattern = string.Empty;
		battle.enemyPatternColor = string.Empty;
		Profile.instance.Save();

		Debug.LogFormat("BattleController: {0}", victory ? "victory" : "defeat");

		SetState(State.ENDING);
	}

	private void SetState(State state)
	{
		m_state = state;
		// The timer restarts so that each state's duration counts from the moment the state is
		// entered.
		m_timer = 0.0f;
	}
}
