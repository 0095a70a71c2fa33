/*
 * Builds a player as a scene would, with a Rigidbody, a capsule and the named child objects that
 * the FillReferences methods look up, standing on a wide floor slab on layer 8, and checks health
 * and stress limits, death, HP regeneration, the heartbeat sound, touch axes, looking, walking,
 * poses, jumps, head bobbing and levelling, and the pain voice. Frames are stepped with fixed
 * times, so the expected numbers follow from frame counts. TouchInput's static axes are set
 * directly where a test needs movement without touches.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PlayerTests : TestBase
{
	Player p;
	MoveController mc;

	Transform Child(string name, float y = 0f, Transform parent = null)
	{
		// The parent is set first and localPosition after, so y is measured from the parent rather
		// than the world position kept by the parent setter.
		var t = new GameObject(name).transform;
		t.parent = parent ?? p.transform;
		t.localPosition = new Vector3(0f, y, 0f);
		return t;
	}

	static GameObject Slab(float y, float width)
	{
		// Layer 8 matches JumpCheckMask, so a sphere cast with that mask sees slabs and not the
		// player, whose layer is left unset.
		var go = new GameObject("slab") { layer = 8 };
		// The box is 1 unit high, so its top is at y + 0.5.
		go.AddComponent<BoxCollider>().size = new Vector3(width, 1f, width);
		go.transform.position = new Vector3(0f, y, 0f);
		return go;
	}

	void Build()
	{
		// The touch axes are static, so each build clears them.
		TouchInput.MoveX = TouchInput.MoveY = TouchInput.SightX = TouchInput.SightY = 0f;
		new GameObject("GameManager").AddComponent<GameManager>();
		// The floor spans y -1 to 0; the 4.5 high capsule centred at 2.25 puts the player's feet
		// at 0.
		Slab(-0.5f, 100f);
		var root = new GameObject("Player");
		// The root stays inactive while parts are added and references filled, so its components
		// do not run on a half-built player.
		root.SetActive(false);
		root.transform.position = new Vector3(0f, 2.25f, 0f);
		p = root.AddComponent<Player>();
		mc = root.AddComponent<MoveController>();
		mc.JumpCheckMask = 1 << 8;
		var body = root.AddComponent<Rigidbody>();
		body.constraints = RigidbodyConstraints.FreezeRotation;
		// Gravity is off while alive; death is expected to turn it on and drop the constraints.
		body.useGravity = false;
		var capsule = root.AddComponent<CapsuleCollider>();
		capsule.height = 4.5f;
		capsule.radius = 0.4f;
		root.AddComponent<PlayerActions>();
		var voice = root.AddComponent<PlayerVoice>();
		foreach (string n in new[] { "left", "right", "jump" })
			Child(n).gameObject.AddComponent<AudioSource>();
		var cam = Child("camera", 0f, Child("vertical")).gameObject;
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Child("slope");
		var head = Child("head", 1.8f).gameObject.AddComponent<HeadLeveling>();
		Child("bob", 0f, head.transform).gameObject.AddComponent<HeadBobbing>();
		Child("head_stand_position", 1.8f);
		Child("head_crouch_position", 0.5f);
		Child("head_crawl_position", -0.2f);
		Child("as_voice").gameObject.AddComponent<AudioSource>();
		p.FillReferences();
		// MoveController.FillReferences is not public, so it is called through reflection.
		typeof(MoveController).GetMethod("FillReferences", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mc, null);
		voice.FillReferences();
		p.Voice = voice;
		root.SetActive(true);
		head.FillReferences();
	}

	/// <summary>
	/// Steps frames of a fixed length; the default 0.02 s gives 50 frames per second.
	/// </summary>
	static void Run(int frames, float dt = 0.02f)
	{
		for (int i = 0; i < frames; i++)
			Engine.Frame(dt);
	}

	[Fact]
	public void HealthClampsAndZeroHpKillsUnlessImmortal()
	{
		Build();
		// The assertions expect 20 HP after these two hits, then HP capped at 100 and stress held
		// within 0 to 100.
		p.Damage(30f);
		p.DamageImpact(0.5f);
		Assert.Equal(20f, p.Hp);
		p.AddHp(200f);
		Assert.Equal(100f, p.Hp);
		p.SetStress(150f);
		Assert.Equal(100f, p.Stress);
		p.SetStress(-300f);
		Assert.Equal(0f, p.Stress);
		p.EnableAllControl = false;
		Assert.False(p.move || p.sight || p.control);
		p.Immortal = true;
		// Death is expected on the frame after Immortal is cleared, not at the Damage call, so
		// zero HP is acted on in the frame update.
		p.Damage(500f);
		Engine.Frame();
		Assert.False(p.Dead);
		p.Immortal = false;
		Engine.Frame();
		Assert.True(p.Dead);
		Assert.Equal(RigidbodyConstraints.None, p.Body.constraints);
		Assert.True(p.Body.useGravity);
		Assert.False(mc.enabled || p.Actions.enabled);
	}

	[Fact]
	public void FillReferencesFindThePartsOfThePlayer()
	{
		Build();
		var body = p.GetComponent<Rigidbody>();
		var capsule = p.GetComponent<CapsuleCollider>();
		Assert.Equal(new Object[] { mc, p.GetComponent<PlayerActions>(), body, body, capsule, capsule, p.transform },
			new Object[] { p.Controller, p.Actions, p.Body, mc._body, p.BodyCollider, mc._collider, mc._transform });
		var head = p.Head;
		Assert.Equal("camera head left right jump vertical slope as_voice head_stand_position head_crouch_position head_crawl_position",
			string.Join(" ", p.camera.name, head.name, p.LeftStepAS.name, p.RightStepAS.name, p.JumpAS.name, mc.VerticalCameraRotation.name,
			mc.SlopeCameraRotation.name, p.Voice.VoiceAS.name, head.Stand.name, head.Crouch.name, head.Crawl.name));
	}

	/// <summary>
	/// Adds 5 HP on every 1 s tick to a player that the damage leaves at 50 HP.
	/// </summary>
	void Regen()
	{
		Build();
		var regen = p.gameObject.AddComponent<HPRegen>();
		regen.HP = 5f;
		regen.TickTime = 1f;
		p.Damage(50f);
	}

	[Fact]
	public void RegenAddsHpEachTickWhileAlive()
	{
		Regen();
		// Ten 0.25 s frames are 2.5 s: two ticks of 5 take 50 to 60; once 100 damage kills the
		// player, no tick adds HP.
		Run(10, 0.25f);
		Assert.Equal(60f, p.Hp);
		p.Damage(100f);
		Run(10, 0.25f);
		Assert.Equal(0f, p.Hp);
	}

	[Fact]
	public void RegenKeepsTheRemainderAndTicksOnceInALongFrame()
	{
		Regen();
		// Six 0.7 s frames are 4.2 s: four ticks give 70 and 0.2 s carries over; the 3.5 s frame
		// brings 3.7 s but only one tick, to 75.
		Run(6, 0.7f);
		Assert.Equal(70f, p.Hp);
		Engine.Frame(3.5f);
		Assert.Equal(75f, p.Hp);
	}

	[Fact]
	public void HeartbeatRisesAsHpFalls()
	{
		Build();
		var heart = new GameObject("heart").AddComponent<AudioSource>();
		heart.gameObject.AddComponent<HpMeter>().Pitch = new Vector2(1f, 2f);
		p.Damage(50f);
		// Sixty 0.02 s frames are 1.2 s; at half HP the expected pitch 1.49 sits just under half
		// way from 1 to 2, and the volume at 0.49.
		Run(60);
		Assert.Equal(0.49f, heart.volume, 3);
		Assert.Equal(1.49f, heart.pitch, 3);
	}

	static Touch T(int id, float x, float y, TouchPhase phase = TouchPhase.Moved)
	{
		return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
	}

	static TouchInput BuildTouch()
	{
		// TouchInput is expected to find the camera tagged MainCamera; the stick is 200 px square.
		new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
		var ui = new GameObject("ui");
		var ti = ui.AddComponent<TouchInput>();
		ti.canvas = ui.AddComponent<Canvas>();
		ti.Stick = new GameObject("stick").AddComponent<RectTransform>();
		ti.Stick.sizeDelta = new Vector2(200f, 200f);
		ti.StickPoint = new GameObject("point").AddComponent<RectTransform>();
		Engine.Frame();
		return ti;
	}

	[Fact]
	public void TouchesGiveStickAndSightAxes()
	{
		var ti = BuildTouch();
		// the stick centre sits at 120 px
		Input.touches.Add(T(0, 120f, 120f, TouchPhase.Began));
		// Finger 1, away from the stick, drives the sight.
		Input.touches.Add(T(1, 1000f, 300f, TouchPhase.Began));
		ti.Stick.gameObject.AddComponent<Stick>().OnPointerEnter(new PointerEventData());
		Engine.Frame();
		Input.touches[0] = T(0, 152f, 102f);
		Input.touches[1] = T(1, 1020f, 310f);
		Engine.Frame();
		Assert.Equal(0.3125f, TouchInput.MoveX, 4);
		Assert.Equal(-0.3125f, TouchInput.MoveY, 4);
		// The sight axes are expected to be this frame's finger movement: 1020 - 1000 = 20 and 310
		// - 300 = 10.
		Assert.Equal(new[] { 20f, 10f }, new[] { TouchInput.SightX, TouchInput.SightY });
		// A point far outside the stick is expected to clamp each move axis to 1 or -1.
		Input.touches[0] = T(0, 1200f, -600f);
		Engine.Frame();
		Assert.Equal(new[] { 1f, -1f }, new[] { TouchInput.MoveX, TouchInput.MoveY });
		// StickAbort releases the stick, so the next frame is expected to read no movement.
		ti.StickAbort();
		Engine.Frame();
		Assert.Equal(0f, TouchInput.MoveX);
	}

	/// <summary>
	/// Removes every touch for the given frames, then brings finger 1 back at x and returns the
	/// sight delta of that frame.
	/// </summary>
	static float Return(int frames, float x)
	{
		Input.touches.Clear();
		Run(frames);
		Input.touches.Add(T(1, x, 300f));
		Engine.Frame();
		return TouchInput.SightX;
	}

	[Fact]
	public void ALostTouchDropsOnItsThirdMissingFrameAndACanceledOneAtOnce()
	{
		BuildTouch();
		Input.touches.Add(T(1, 1000f, 300f, TouchPhase.Began));
		Engine.Frame();
		// After two missing frames finger 1 is still known, so 1020 is a delta of 20 from 1000;
		// after three it is dropped and its return counts as new, giving 0.
		Assert.Equal(20f, Return(2, 1020f));
		Assert.Equal(0f, Return(3, 1040f));
		Input.touches[0] = T(2, 1000f, 300f, TouchPhase.Began);
		Engine.Frame();
		// A Canceled touch is dropped at once, so its next Moved position gives no delta.
		Input.touches[0] = T(2, 1020f, 300f, TouchPhase.Canceled);
		Engine.Frame();
		Input.touches[0] = T(2, 1040f, 300f);
		Engine.Frame();
		Assert.Equal(0f, TouchInput.SightX);
	}

	[Fact]
	public void MovementLooksWalksRunsChangesPoseAndJumps()
	{
		Build();
		// With ViewAngle 60 the expected turn is half of sight X, and a large sight Y is clamped
		// to -60 of pitch.
		mc.ViewAngle = 60f;
		TouchInput.SightX = 10f;
		TouchInput.SightY = 200f;
		Engine.Frame();
		Assert.Equal(5f, mc.rotationX, 3);
		Assert.Equal(-60f, mc.rotationY, 3);
		TouchInput.SightX = TouchInput.SightY = 0f;
		TouchInput.MoveY = 1f;
		// Walking is expected to give speed 10 and add 0.25 to the charge in one frame; running
		// doubles the speed to 20 and takes 0.25.
		mc.RunCharge = 50f;
		Engine.Frame();
		Assert.Equal(new[] { 10f, 50.25f }, new[] { mc.Speed, mc.RunCharge });
		Assert.True(p.Body.velocity.z > 0f);
		mc.Running = true;
		Engine.Frame();
		Assert.Equal(new[] { 20f, 49.75f }, new[] { mc.Speed, mc.RunCharge });
		TouchInput.MoveY = 0f;
		// Space toggles the pose: first to crouch, halving the capsule to 2.25 with its bottom
		// kept at 0, then back to standing.
		Input.keysDown.Add(KeyCode.Space);
		Run(20);
		Assert.Equal(CharacterPose.Crouch, mc.Pose);
		Assert.Equal(2.25f, p.BodyCollider.height);
		Assert.Equal(0f, p.BodyCollider.bounds.min.y, 3);
		Input.keysDown.Add(KeyCode.Space);
		Run(20);
		Assert.Equal(4.5f, p.BodyCollider.height);
		mc.Jump();
		// A second Jump two frames into the air is expected to add no upward speed; Jumping clears
		// on landing and a new jump can start.
		Run(2);
		mc.Jump();
		Assert.True(p.Body.velocity.y < 10f);
		for (int i = 0; i < 200 && mc.Jumping; i++)
			Engine.Frame();
		Assert.False(mc.Jumping);
		mc.Jump();
		Assert.True(mc.Jumping);
	}

	[Fact]
	public void StandingUpIsRefusedUnderALowCeiling()
	{
		Build();
		mc.Crouch();
		Run(20);
		// between the crouched top (2.25) and the standing top (4.5)
		var ceiling = Slab(3.5f, 10f);
		// The slab fills y 3 to 4, so standing is refused from crouch and from crawl until it is
		// destroyed.
		Engine.Frame();
		mc.StandUp();
		Run(20);
		Assert.Equal(CharacterPose.Crouch, mc.Pose);
		mc.Crawl();
		Run(20);
		mc.StandUp();
		Run(20);
		Assert.Equal(CharacterPose.Crawl, mc.Pose);
		Object.Destroy(ceiling);
		Engine.Frame();
		mc.StandUp();
		Run(20);
		Assert.Equal(4.5f, p.BodyCollider.height);
	}

	float SpeedFor(float x, float y)
	{
		TouchInput.MoveX = x;
		TouchInput.MoveY = y;
		Engine.Frame();
		return mc.Speed;
	}

	[Fact]
	public void StrafeAndBackHalveTheSpeedOfAVictimOnly()
	{
		Build();
		// Straight back and a mostly sideways push are expected at half the walking speed of 10, a
		// 0.7 by 0.7 diagonal at full speed, and a hunter keeps full speed backwards.
		Assert.Equal(5f, SpeedFor(0f, -1f));
		Assert.Equal(5f, SpeedFor(0.8f, 0.6f));
		Assert.Equal(10f, SpeedFor(0.7f, 0.7f));
		GameManager.Instance.PlayerIsHunter = true;
		Assert.Equal(10f, SpeedFor(0f, -1f));
	}

	static BobbingStructure Stage(string key, float amplitude)
	{
		// The curve rises from 0 to 1 at half the period and back, so each stage peaks at its
		// amplitude in height and 100 times that in tilt.
		var wave = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		return new BobbingStructure { key = key, period = 0.8f, vertical = wave, vertical_amplitude = amplitude, slope = wave, slope_amplitude = 100f * amplitude };
	}

	[Fact]
	public void HeadBobsAndTiltsByTheStageOfThePoseWithAlternatingSteps()
	{
		Build();
		var bob = p.Head.GetComponentInChildren<HeadBobbing>().transform;
		bob.GetComponent<HeadBobbing>().BobbingStages.AddRange(new[] { Stage("Stand", 0.1f), Stage("Stand_Run", 0.3f) });
		p.Body.velocity = new Vector3(0f, 0f, 5f);
		TouchInput.MoveY = 1f;
		// half of the 0.8 s period: the top of the curve
		Run(20);
		// Near the peak: 0.08 to 0.1 in height and 8 to 10 degrees of tilt; the first step is the
		// right one, with the clip named step.
		Assert.InRange(bob.localPosition.y, 0.08f, 0.1f);
		Assert.InRange(bob.localEulerAngles.z, 8f, 10f);
		Assert.True(p.RightStepAS.isPlaying && !p.LeftStepAS.isPlaying);
		Assert.Equal("step", p.RightStepAS.clip.name);
		// 24 more frames (0.48 s) pass the next half period, where the left step plays.
		Run(24);
		Assert.True(p.LeftStepAS.isPlaying);
		mc.Running = true;
		// Running switches to the Stand_Run stage, whose amplitude is 0.3.
		Run(16);
		Assert.InRange(bob.localPosition.y, 0.24f, 0.3f);
	}

	[Fact]
	public void HeadLevelsToTheMarkerOfThePose()
	{
		Build();
		mc.Crouch();
		Run(30);
		// Vector3 == allows only a squared distance under 1e-10, so the head must reach the
		// marker, not just come near it.
		Assert.True(p.Head.transform.position == p.Head.Crouch.position);
		mc.Crawl();
		Run(30);
		Assert.True(p.Head.transform.position == p.Head.Crawl.position);
	}

	[Fact]
	public void VoiceLoadsTheBreathAndPlaysPainByStrengthNeverOverAnother()
	{
		Build();
		var voice = p.Voice;
		Assert.Equal("backgroundBreath", voice.VoiceAS.clip.name);
		voice.Pain = new AudioClip[5];
		for (int i = 0; i < 5; i++)
			voice.Pain[i] = new AudioClip { name = "pain" + i };
		// Strength 0.5 picks pain2 at volume 0.7 and strength 1 picks the last clip, pain4; the
		// call made while a clip plays changes nothing.
		voice.PlayPain(0.5f, 0.7f);
		voice.PlayPain(1f);
		Assert.Equal("pain2", voice.VoiceAS.clip.name);
		Assert.Equal(0.7f, voice.VoiceAS.volume);
		voice.VoiceAS.Stop();
		voice.PlayPain(1f);
		Assert.Equal("pain4", voice.VoiceAS.clip.name);
	}
}
