/*
 * Builds small scenes by hand and checks how avatars, network streams and interaction components
 * behave once frames run. Scene sets up the shared GameManager, the Player and the prefab
 * factories that give remote avatars their bodies. Body, Detection and Avatar make the pieces each
 * test wires together. Avatar gives owners above 1 a PhotonPlayer whose Role property names the
 * remote role, while owner 1 leaves the view's owner unset.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests : TestBase
{
	static GameObject Body(string name)
	{
		var go = new GameObject(name);
		go.AddComponent<Rigidbody>().useGravity = false;
		return go;
	}

	/// <summary>
	/// The collider starts disabled, so the role test can show that linking a victim to its
	/// detection turns it on.
	/// </summary>
	static VictimDetection Detection(Transform parent)
	{
		var go = new GameObject("Detection");
		go.AddComponent<BoxCollider>().enabled = false;
		go.transform.parent = parent;
		return go.AddComponent<VictimDetection>();
	}

	static Player Scene()
	{
		// HunterKillsAVictimInRange measures against this range of 3.
		new GameObject("GameManager").AddComponent<GameManager>().Hunter.AttackRange = 3f;
		var player = new GameObject("Player").AddComponent<Player>();
		var controller = new GameObject("Controller");
		controller.SetActive(false);
		player.Controller = controller.AddComponent<MoveController>();
		for (int i = 0; i < 3; i++)
		{
			// name is a fresh local on each pass, so each factory captures its own
			// OtherPlayerVictim0, 1 or 2; capturing i instead would leave all three seeing 3 once
			// the loop ends.
			string name = "OtherPlayerVictim" + i;
			Engine.Prefabs[name] = () =>
			{
				var root = Body(name);
				root.AddComponent<VictimAnimation>();
				Detection(root.transform);
				return root;
			};
		}
		Engine.Prefabs["OtherPlayerHunter"] = () =>
		{
			var root = Body("OtherPlayerHunter");
			root.AddComponent<HunterAnimation>().Tentacles = new Animator[1];
			return root;
		};
		return player;
	}

	static Phantom Avatar(int owner, string role, Transform parent = null, bool bot = false)
	{
		var go = new GameObject("Avatar");
		go.transform.parent = parent;
		var view = go.AddComponent<PhotonView>();
		// Owner 1 gets no owner and no Role, which the tests use for the own and bot avatars.
		if (owner > 1)
		{
			view.owner = new PhotonPlayer(owner);
			view.owner.customProperties["Role"] = role;
		}
		var phantom = go.AddComponent<Phantom>();
		phantom.bot = bot;
		if (role == "Victim") phantom.victim = go.AddComponent<Victim>();
		return phantom;
	}

	[Fact]
	public void AvatarsAreSetUpByRole()
	{
		Scene();
		// Only the own and bot avatars get a body here; the remote hunter and victim are expected
		// to receive theirs from the factories registered in Scene.
		var own = Avatar(1, null, Body("Own").transform);
		var hunter = Avatar(2, "Hunter");
		var victim = Avatar(2, "Victim");
		var botBody = Body("BotVictim2");
		var botDetection = Detection(botBody.transform);
		// The bot body's name ends in 2, like the owner-3 prefab OtherPlayerVictim2, and both are
		// expected to carry the female_pain clip.
		var bot = Avatar(1, "Victim", botBody.transform, true);
		Engine.Frame();
		var anim = hunter.transform.parent.GetComponent<HunterAnimation>();
		Hunter record = GameManager.Instance.Hunter;
		Assert.Same(hunter, record.Phantom);
		Assert.Same(anim, record.Anim);
		Assert.Same(anim.Tentacles, record.animators);
		Assert.Same(hunter, anim.phantom);
		Assert.Same(victim, victim.transform.parent.GetComponent<VictimAnimation>().phantom);
		Assert.Same(victim, victim.victim_detection.phantom);
		Assert.True(victim.victim_detection.GetComponent<Collider>().enabled);
		Assert.Same(botDetection, bot.victim_detection);
		Assert.Same(bot, botDetection.phantom);
		Assert.True(botDetection.GetComponent<Collider>().enabled);
		Assert.Equal("female_pain", bot.Pain[0].name);
		Assert.Equal("pain", own.Pain[0].name);
		Assert.Same(own.transform, own.trans);
	}

	[Fact]
	public void StreamCarriesTheAvatarState()
	{
		Scene().Controller.Pose = CharacterPose.Crouch;
		Input.axes["Horizontal"] = -1f;
		var own = Avatar(1, null, Body("Own").transform);
		var bot = Avatar(1, null, Body("Bot").transform, true);
		var remote = Avatar(2, "Victim");
		Engine.Frame();
		own.transform.parent.position = new Vector3(10f, 0f, 0f);
		own.transform.parent.GetComponent<Rigidbody>().velocity = new Vector3(1f, 0f, 0f);
		own.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
		Engine.Frame(0.1f);
		PhotonView.Serialize(own.photonView, remote.photonView);
		Transform body = remote.transform.parent;
		var rigid = body.GetComponent<Rigidbody>();
		Assert.Equal(own.transform.position, body.position);
		Assert.Equal(30f, body.eulerAngles.y, 2);
		Assert.Equal(new Vector3(1f, 0f, 0f), rigid.velocity);
		// 30 degrees turned in a 0.1 s frame, in radians per second
		Assert.Equal(300f * Mathf.Deg2Rad, rigid.angularVelocity.y, 2);
		// 20 degrees across the 0/360 wrap
		own.transform.rotation = Quaternion.Euler(0f, 350f, 0f);
		// This frame records 350 degrees as the previous yaw, so the next frame measures the turn
		// from 350 to 10.
		Engine.Frame(0.1f);
		own.transform.rotation = Quaternion.Euler(0f, 10f, 0f);
		Engine.Frame(0.1f);
		PhotonView.Serialize(own.photonView, remote.photonView);
		// The short way round gives 20 / 0.1 = 200 degrees per second; plain subtraction, 10 − 350
		// = −340, would give −3400.
		Assert.Equal(200f * Mathf.Deg2Rad, rigid.angularVelocity.y, 2);
		Assert.True(remote.Crouch);
		Assert.Equal(Mathf.PI, remote.AnimAngle);
		// The bot stream carries no crouch and an angle of π/2, replacing what the own stream set.
		PhotonView.Serialize(bot.photonView, remote.photonView);
		Assert.False(remote.Crouch);
		Assert.Equal(Mathf.PI / 2f, remote.AnimAngle);
		remote.victim.Dead = true;
		PhotonView.Serialize(own.photonView, remote.photonView);
		Assert.False(remote.Crouch);
	}

	[Fact]
	public void RemoteVictimPrefabComesFromItsOwner()
	{
		Scene();
		var second = Avatar(2, "Victim");
		var third = Avatar(3, "Victim");
		var later = Avatar(9, "Victim");
		Engine.Frame();
		// Owner 2 gets the prefab ending in 1 and owner 3 the one ending in 2, each with its own
		// pain clip; owner 9 matches none of the three indexes, so only the prefix is checked.
		Assert.Equal("OtherPlayerVictim1", second.transform.parent.name);
		Assert.Equal("OtherPlayerVictim2", third.transform.parent.name);
		Assert.Equal("pain", second.Pain[0].name);
		Assert.Equal("female_pain", third.Pain[0].name);
		Assert.StartsWith("OtherPlayerVictim", later.transform.parent.name);
	}

	[Fact]
	public void PhantomBotStreamsItsBody()
	{
		Scene();
		var body = Body("Bot");
		body.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 2f);
		var go = new GameObject("PhantomBot");
		go.transform.parent = body.transform;
		var view = go.AddComponent<PhotonView>();
		go.AddComponent<PhantomBot>();
		var remote = Avatar(2, "Victim");
		Engine.Frame();
		PhotonView.Serialize(view, remote.photonView);
		Assert.Equal(2f, remote.transform.parent.GetComponent<Rigidbody>().velocity.z);
	}

	[Fact]
	public void HunterKillsAVictimInRange()
	{
		Scene();
		var victimGo = new GameObject("Victim");
		victimGo.AddComponent<PhotonView>();
		var attack = new GameObject("Attack").AddComponent<AttackVictim>();
		attack.victim = victimGo.AddComponent<Victim>();
		attack.victim_detection = Detection(null);
		// Against the range of 3, a detection at x = 5 leaves the victim alive and the attack
		// active; at x = 2 the victim dies and the attack object is deactivated.
		attack.victim_detection.transform.position = new Vector3(5f, 0f, 0f);
		Engine.Frame();
		attack.Action();
		Assert.False(attack.victim.Dead);
		Assert.True(attack.gameObject.activeSelf);
		attack.victim_detection.transform.position = new Vector3(2f, 0f, 0f);
		attack.Action();
		Assert.True(attack.victim.Dead);
		Assert.False(attack.gameObject.activeSelf);
	}

	[Fact]
	public void HoldingOpensTheChest()
	{
		var bar = new GameObject("UseBar").AddComponent<UseBar>();
		bar.filler = bar.gameObject.AddComponent<Image>();
		bar.special_color = new Color(1f, 0f, 0f);
		new GameObject("Canvas").AddComponent<CanvasElements>().UseBar = bar;
		var chestGo = new GameObject("Chest");
		chestGo.AddComponent<PhotonView>();
		var chest = chestGo.AddComponent<ChestDetection>();
		chest.open_sound = chestGo.AddComponent<AudioSource>();
		chest.doll = new GameObject("Doll");
		chest.doll.SetActive(false);
		var open = new GameObject("Open").AddComponent<OpenChest>();
		open.chest = chest;
		open.ChestIcon = open.gameObject.AddComponent<Image>();
		open.BeginAction();
		Run(5f, 0.1f);
		// Precision 1 compares to one decimal, which absorbs the extra frame that float drift in
		// Run's 0.1 s steps can add; half full after 5 s means about 10 s to fill.
		Assert.Equal(0.5f, bar.filler.fillAmount, 1);
		Assert.Equal(bar.normal_color, bar.filler.color);
		Assert.True(chest.open_sound.isPlaying);
		open.AbortAction();
		Run(10f, 0.1f);
		Assert.False(chest.open_sound.isPlaying);
		Assert.False(bar.gameObject.activeSelf);
		Assert.False(chest.doll.activeSelf);
		open.BeginAction();
		// After the abort, 7.3 s is not enough to open the chest but 7.3 + 3 = 10.3 s is; had the
		// earlier 5 s carried over, the doll would already show here.
		Run(7.3f, 0.1f);
		Assert.Equal(bar.special_color, bar.filler.color);
		Assert.False(chest.doll.activeSelf);
		Run(3f, 0.1f);
		Assert.True(chest.doll.activeSelf);
		Assert.False(chest.open_sound.isPlaying);
	}

	[Fact]
	public void TakingADollCountsAndRemovesIt()
	{
		new GameObject("GameManager").AddComponent<GameManager>();
		var doll = new GameObject("Doll");
		doll.AddComponent<PhotonView>();
		var take = new GameObject("Take").AddComponent<TakeDoll>();
		take.doll = doll.AddComponent<DollDetection>();
		take.Action();
		Assert.Equal(1, GameManager.Instance.CollectedDoll);
		// Unity's overloaded == reports a destroyed object as null, so this checks that Action
		// destroyed the doll.
		Assert.True(doll == null);
	}

	[Fact]
	public void AmbienceSoundPlaysAroundThePlayer()
	{
		Scene().transform.position = new Vector3(50f, 0f, 0f);
		var ambience = new GameObject("Ambience").AddComponent<AmbienceSound>();
		ambience.source = ambience.gameObject.AddComponent<AudioSource>();
		ambience.clips = new[] { new AudioClip(), new AudioClip() };
		ambience.minTime = 1f;
		ambience.maxTime = 2f;
		Engine.Frame();
		Vector3 offset = ambience.transform.position - Player.Instance.transform.position;
		Assert.InRange(offset.magnitude, 300f, 400f);
		Assert.Equal(0f, offset.y);
		// 0.9 s is under the minTime of 1, so nothing may play yet; after another 1.2 s, past the
		// maxTime of 2, one clip must be playing.
		Run(0.9f, 0.1f);
		Assert.False(ambience.source.isPlaying);
		Run(1.2f, 0.1f);
		Assert.True(ambience.source.isPlaying);
		Assert.Contains(ambience.source.clip, ambience.clips);
	}

	[Fact]
	public void RustlingPlaysForCharactersThenRests()
	{
		var rustling = new GameObject("Bush").AddComponent<Rustling>();
		rustling.source = rustling.gameObject.AddComponent<AudioSource>();
		var other = new GameObject("Other").AddComponent<BoxCollider>();
		// Stopping first makes isPlaying reflect only this trigger; SendMessage calls
		// OnTriggerEnter by name.
		bool Enter(string tag)
		{
			rustling.source.Stop();
			other.tag = tag;
			rustling.gameObject.SendMessage("OnTriggerEnter", other);
			return rustling.source.isPlaying;
		}
		Assert.False(Enter("Untagged"));
		Assert.True(Enter("Player"));
		// Silence at 2.8 s and sound at 3.1 s put the rest between them, and the rejected Victim
		// trigger does not restart the wait.
		Run(2.8f, 0.1f);
		Assert.False(Enter("Victim"));
		Run(0.3f, 0.1f);
		Assert.True(Enter("Victim"));
		Run(3.1f, 0.1f);
		Assert.True(Enter("Hunter"));
	}
}
