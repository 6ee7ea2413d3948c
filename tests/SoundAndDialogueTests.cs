/*
 * Exercises the audio manager, music zones, ambience, dialogue and monologue components. Each
 * scene is built the way Unity loads one, the Host clock is stepped in 0.25 s frames, and
 * component state is read back. Listeners made by Logs append to the shared log list, so the order
 * of start, delay, end and completion events can be compared. The canvas, nameText, text and
 * animator fields are filled by Npc and read by the dialogue tests, so each such test calls Npc
 * first. Triggers and tracking changes are driven by SendMessage and OVRManager.SetTracked rather
 * than by physics.
 */
using System.Collections.Generic;
using Autohand;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using Xunit;

public class SoundAndDialogueTests : SceneTest
{
    /// <summary>
    /// An empty MusicBase subclass; the first test expects it to get no child object of its own,
    /// unlike a plain MusicBase asset.
    /// </summary>
    class BossMusic : MusicBase { }

    /// <summary>
    /// Quarter-second frames: Run(1.5f) is six steps, and every timing assertion below lands on a
    /// multiple of this value.
    /// </summary>
    const float Dt = 0.25f;

    static void Step() => Host.Step(Dt);

    static void Run(float seconds) => Host.Run(seconds, Dt);

    /// <summary>
    /// Handed to each AudioManager built here, so volume and snapshot changes can be read back from
    /// it.
    /// </summary>
    readonly AudioMixer mixer = new();
    /// <summary>
    /// Shared record of fired UnityEvents; tests compare its order against expected sequences.
    /// </summary>
    readonly List<string> log = new();

    /// <summary>
    /// Samples are seconds × 1000 at a frequency of 1000, so the clip lasts exactly the given time;
    /// Clip(1.5f) is 1500 samples, 1.5 s.
    /// </summary>
    static AudioClip Clip(float seconds) => AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false);

    /// <summary>
    /// Layer 9 matches the dialogue's triggerLayer of 1 &lt;&lt; 9, the music zone reacts to 14,
    /// and layer 0 serves as a body that should be ignored.
    /// </summary>
    static Collider Body(int layer) => new GameObject("Body") { layer = layer }.AddComponent<BoxCollider>();

    /// <summary>
    /// Triggers are simulated by message, so the collider need not overlap anything.
    /// </summary>
    static void Enter(GameObject go, Collider other) => go.SendMessage("OnTriggerEnter", other);

    UnityEvent Logs(string entry)
    {
        var e = new UnityEvent();
        e.AddListener(() => log.Add(entry));
        return e;
    }

    /// <summary>
    /// Built the scene-load way, so the manager already has its mixer and sounds when it activates;
    /// music tracks get child objects under its transform.
    /// </summary>
    AudioManager Manager(params SoundBase[] sounds)
    {
        GameObject go = Inactive("AudioManager");
        AudioManager manager = Add<AudioManager>(go, "audioMixer", mixer, "sounds", sounds);
        go.SetActive(true);
        return manager;
    }

    /// <summary>
    /// One-clip sound lasting the given seconds; the extra name/value pairs are applied after the
    /// name and clip, so they can override them.
    /// </summary>
    static SoundBase Sound(string name, float seconds, params object[] fields) =>
        With(Asset<SoundBase>("soundName", name, "audioClips", new[] { Clip(seconds) }), fields);

    /// <summary>
    /// Looping four-second track with a pitch range of 0.5 to 1.5; the music test expects pitch 1.5
    /// after PlayMusic.
    /// </summary>
    static MusicBase Music(string name, AudioMixerSnapshot snapshot) => Asset<MusicBase>("soundName", name,
        "audioClips", new[] { Clip(4) }, "loop", true, "minPitch", 0.5f, "maxPitch", 1.5f, "snapshot", snapshot);

    [Fact]
    public void PlaySoundSetsUpTheTargetsSourceAndFadeOutStopsIt()
    {
        var group = new AudioMixerGroup();
        var curve = AnimationCurve.EaseInOut(0, 1, 20, 0);
        AudioClip[] clips = { Clip(1), Clip(2) };
        AudioManager manager = Manager(Asset<SoundBase>("soundName", "Shot", "audioClips", clips, "audioMixerGroup", group, "volume", 0.5f,
                "minPitch", 0.8f, "maxPitch", 1.2f, "loop", true, "spatialBlend", 1f, "customRollOff", true, "rollOffCurve", curve),
            Sound("Step", 9, "minPitch", 1.5f, "maxPitch", 1.5f), Asset<MusicBase>("soundName", "Calm"), Asset<BossMusic>("soundName", "Boss"));
        // Of the two music assets, only the plain MusicBase yields a child, named by its sound
        // name plus "-Music"; BossMusic gets none.
        Assert.Equal((1, "Calm-Music"), (manager.transform.childCount, manager.transform.GetChild(0).gameObject.name));

        var gun = new GameObject("Gun");
        var seen = new HashSet<AudioClip>();
        // Each play on the gun draws a clip and a pitch within 0.8 to 1.2; over twenty draws both
        // clips are expected to appear.
        for (int i = 0; i < 20; i++)
        {
            manager.PlaySound(gun, "Shot");
            AudioSource source = gun.GetComponent<AudioSource>();
            seen.Add(source.clip);
            Assert.InRange(source.pitch, 0.8f, 1.2f);
            Assert.Equal((true, true, 0.5f, group, 1f, AudioRolloffMode.Custom),
                (source.isPlaying, source.loop, source.volume, source.outputAudioMixerGroup, source.spatialBlend, source.rolloffMode));
            Assert.Same(curve, source.GetCustomCurve(AudioSourceCurveType.CustomRolloff));
        }
        Assert.True(seen.SetEquals(clips));

        var feet = new GameObject("Feet");
        // An unknown name leaves the target untouched: no AudioSource is added.
        manager.PlaySound(feet, "Nope");
        Assert.Null(feet.GetComponent<AudioSource>());
        manager.PlaySound(feet, "Step");
        AudioSource step = feet.GetComponent<AudioSource>();
        // Fields left unset fall back to volume 0.8, no loop and logarithmic roll-off; equal min
        // and max pitch pins the pitch at 1.5.
        Assert.Equal((1.5f, 0.8f, false, AudioRolloffMode.Logarithmic), (step.pitch, step.volume, step.loop, step.rolloffMode));

        // The fade-out runs as a coroutine on the manager. After 2 s the source still plays below
        // its starting 0.8, and by 42 s it is at 0 and stopped.
        manager.StartCoroutine(manager.FadeOutSound(feet));
        Run(2);
        Assert.True(step.isPlaying && step.volume < 0.8f);
        Run(40);
        Assert.Equal((0f, false), (step.volume, step.isPlaying));
    }

    [Fact]
    public void MusicPlaysFromZonesFollowsTrackingAndVolumeIsInDb()
    {
        var darkShot = new AudioMixerSnapshot(mixer);
        AudioManager manager = Manager(Music("Calm", new(mixer)), Music("Dark", darkShot));
        // Reads the AudioSource of the manager's i-th child, one per music track.
        AudioSource Source(int i) => manager.transform.GetChild(i).GetComponent<AudioSource>();

        manager.PlayMusic("Calm");
        Assert.Equal((true, 1.5f, "Calm"), (Source(0).isPlaying, Source(0).pitch, manager.PrevMusicName));

        GameObject zone = Inactive("Zone");
        Add<MusicZoneChanger>(zone, "musicName", "Dark");
        zone.SetActive(true);
        // A layer-0 body does not switch tracks; only the layer-14 body does.
        Enter(zone, Body(0));
        // The Dark track has no source until it is first played.
        Assert.Null(Source(1));
        Collider player = Body(14);
        Enter(zone, player);
        Assert.Equal((true, "Dark"), (Source(1).isPlaying, manager.PrevMusicName));
        // Playing Dark also moves the shared mixer to that track's snapshot.
        Assert.Same(darkShot, mixer.CurrentSnapshot);
        Run(1);
        // Entering the zone again while Dark plays keeps its position at 1 s instead of restarting
        // it.
        Enter(zone, player);
        Assert.Equal(1f, Source(1).time);

        // SetTracked(false) pauses the playing track and SetTracked(true) resumes it.
        OVRManager.SetTracked(false);
        Assert.False(Source(1).isPlaying);
        OVRManager.SetTracked(true);
        Assert.True(Source(1).isPlaying);

        // Linear volume is stored as decibels: 0.5 gives 20·log10(0.5) ≈ −6.02 dB. Zero, whose
        // logarithm has no finite value, is floored at −80 dB.
        manager.SetVolume("Music", 0.5f);
        mixer.GetFloat("Music", out float half);
        Assert.Equal(20 * System.Math.Log10(0.5), half, 4);
        manager.SetVolume("Music", 0);
        mixer.GetFloat("Music", out float silent);
        Assert.Equal(-80f, silent);
    }

    [Fact]
    public void AmbiencePlaysAfterFiveSecondsInsideThenAtRandomGaps()
    {
        Manager(Sound("Wind", 0.5f));
        GameObject go = Inactive("Ambience");
        Add<AmbienceSoundHandler>(go, "timerMin", 2f, "timerMax", 3f, "ambienceSoundBase", Sound("Wind", 0.5f));
        go.SetActive(true);
        Collider player = Body(9);

        // The layer-0 body starts nothing during its 6 s; the null check below covers that span
        // too.
        Enter(go, Body(0));
        Run(6);
        Enter(go, player);
        Run(2);
        go.SendMessage("OnTriggerExit", player);
        Run(10);
        // Inside time adds up across visits: 2 s before the exit plus 3 s now gives 5 s with still
        // no source, and the next 0.25 s step creates it. The 10 s spent outside does not count.
        Enter(go, player);
        Run(3);
        Assert.Null(go.GetComponent<AudioSource>());
        Step();
        AudioSource source = go.GetComponent<AudioSource>();

        // Gaps are random in 2..3 s.
        float last = Time.time;
        var gaps = new HashSet<float>();
        for (int i = 0; i < 60; i++)
        {
            Step();
            // The 0.5 s clip lasts two steps, so a play position of exactly one step means it
            // restarted during the last step; the time since the previous restart is one gap.
            if (source.time == Dt)
            {
                gaps.Add(Time.time - last);
                last = Time.time;
            }
        }
        Assert.All(gaps, gap => Assert.InRange(gap, 2, 3));
        // More than one distinct gap shows the interval is drawn afresh for each play.
        Assert.True(gaps.Count > 1);
    }

    /// <summary>
    /// Set on each Npc call and read by the dialogue assertions.
    /// </summary>
    GameObject canvas;
    TextMeshProUGUI nameText, text;
    Animator animator;

    /// <summary>
    /// A sentence with its words and an optional voice clip.
    /// </summary>
    static DialogueSentence Line(string words, AudioClip sound = null) => With(new DialogueSentence(), "text", words, "sound", sound);

    /// <summary>
    /// Mirrors an NPC prefab. The animator sits on the parent; the DialogueSystem, name text and
    /// voice source sit on a child; the sentence text is on a separate canvas that starts inactive.
    /// The info pairs fill the DialogueBase asset.
    /// </summary>
    GameObject Npc(params object[] info)
    {
        GameObject npc = Inactive("Npc");
        animator = npc.AddComponent<Animator>();
        var go = new GameObject("Talk");
        go.transform.parent = npc.transform;
        canvas = Inactive("Canvas");
        nameText = go.AddComponent<TextMeshProUGUI>();
        text = canvas.AddComponent<TextMeshProUGUI>();
        go.AddComponent<AudioSource>();
        Add<DialogueSystem>(go, "dialogueCanvas", canvas, "tmpName", nameText, "tmpText", text, "triggerLayer", 1 << 9,
            "dialogueInfo", Asset<DialogueBase>(info), "onDialogueStart", Logs("start"), "onDialogueComplete", Logs("complete"));
        npc.SetActive(true);
        // One frame lets the system fill in the name text before the test reads it.
        Step();
        return go;
    }

    [Fact]
    public void DialogueShowsEachSentenceForItsClipOrOneSecondAWord()
    {
        AudioClip clip = Clip(1.5f);
        GameObject go = Npc("characterName", "Anna", "firstContact", Line("Hi there"),
            "sentences", new[] { Line("Listen", clip), Line("Follow me now please") });
        // The character name is shown with a colon appended.
        Assert.Equal("Anna:", nameText.text);
        Assert.Equal(0.35, text.margin.x, 5);

        // Only layer 9 matches triggerLayer, so the layer-0 body logs nothing, while the player
        // starts the dialogue at once.
        Enter(go, Body(0));
        Assert.Empty(log);
        Collider player = Body(9);
        Enter(go, player);
        Assert.Equal(new[] { "start" }, log);
        // The canvas opens one second after the start: it is still hidden at 0.75 s and shown at 1
        // s with the first-contact line and the talking animation.
        Run(0.75f);
        Assert.False(canvas.activeSelf);
        Step();
        Assert.Equal((true, "Hi there", true, false), (canvas.activeSelf, text.text, animator.GetBool("Talking"), animator.GetBool("Idle")));
        // Timing trace: "Hi there" has two words, so it lasts 2 s. "Listen" lasts its 1.5 s clip,
        // played on the child's AudioSource. "Follow me now please" has four words, so it is still
        // up at 3.75 s, and at 4 s the canvas closes, Idle returns and completion is logged.
        Run(2);
        AudioSource voice = go.GetComponent<AudioSource>();
        Assert.Equal(("Listen", true, clip), (text.text, voice.isPlaying, voice.clip));
        Run(1.5f);
        Assert.Equal("Follow me now please", text.text);
        Run(3.75f);
        Assert.Equal((true, false), (canvas.activeSelf, animator.GetBool("Idle")));
        Step();
        Assert.Equal((false, true), (canvas.activeSelf, animator.GetBool("Idle")));
        Assert.Equal(new[] { "start", "complete" }, log);

        // Done without repeat: no start again.
        Enter(go, player);
        // Without repeat, neither a fresh trigger nor a manual start runs the dialogue again.
        go.GetComponent<DialogueSystem>().TriggerDialogueManually();
        Run(2);
        Assert.Equal(2, log.Count);
    }

    [Fact]
    public void WalkingAwayStopsItAndComingBackOpensWithTheReaction()
    {
        GameObject go = Npc("characterName", "Bo", "repeat", true, "firstContact", Line("Hello"), "sentences", new[] { Line("Go") },
            "walksAwayReaction", Line("Hey wait"), "comesBackReaction", Line("You came back"));
        Collider player = Body(9);

        // A second player collider (a hand) restarts it rather than running a second one.
        Enter(go, Body(9));
        Enter(go, player);
        Run(1.5f);
        Assert.Equal("Hello", text.text);
        // Leaving mid-dialogue shows the walk-away line at once and sets the WalkedAway flag; the
        // canvas closes within 2 s.
        go.SendMessage("OnTriggerExit", player);
        Assert.Equal(("Hey wait", true), (text.text, animator.GetBool("WalkedAway")));
        Run(2);
        Assert.False(canvas.activeSelf);

        // Coming back opens straight away with the come-back line and then goes on to "Go"; three
        // words plus one fit in the 4 s before the canvas closes.
        Enter(go, player);
        Assert.Equal((true, "You came back"), (canvas.activeSelf, text.text));
        Run(4);
        Assert.False(canvas.activeSelf);
        // Three starts (the first body, the player restarting it, and the return) and one
        // completion.
        Assert.Equal(new[] { "start", "start", "start", "complete" }, log);
        // Another layer entering leaves it finished: leaving plays no reaction.
        Enter(go, Body(0));
        go.SendMessage("OnTriggerExit", player);
        Assert.Equal("Go", text.text);

        // Repeatable; started by hand, from the first contact, and again once cut off.
        var dialogue = go.GetComponent<DialogueSystem>();
        dialogue.TriggerDialogueManually();
        Run(1);
        Assert.Equal("Hello", text.text);
        go.SendMessage("OnTriggerExit", player);
        dialogue.TriggerDialogueManually();
        Run(4);
        // Seven events fit the four above plus a start for each manual trigger and one completion
        // for the run that was not cut off.
        Assert.Equal(7, log.Count);
    }

    /// <summary>
    /// Each entry logs "&lt;key&gt; delay" when its delayed event fires and "&lt;key&gt; end" when
    /// it finishes, so the log shows which entry raised which event.
    /// </summary>
    MonologueData Entry(string key, AudioClip clip, bool once = false, float delay = 0) => new MonologueData
    {
        key = key, Clip = clip, PlayOnlyOnce = once, DelayForEvent = delay,
        AfterDelayEvent = Logs(key + " delay"), OnFinishEvent = Logs(key + " end"),
    };

    /// <summary>
    /// Every entry plays through the single AudioSource found on the manager's object after one
    /// frame; the tests reach the manager through MonologueManager.Instance.
    /// </summary>
    AudioSource Monologues(params MonologueData[] entries)
    {
        GameObject go = Inactive("Monologues");
        Add<MonologueManager>(go, "monologueDatas", entries);
        go.SetActive(true);
        Step();
        return go.GetComponent<AudioSource>();
    }

    [Fact]
    public void MonologuesPlayByKeyOnOneSourceWithTheirEvents()
    {
        AudioClip a = Clip(2), once = Clip(1);
        // Two entries share the key "a"; the first one, with the 2 s clip and 1 s delay, is the
        // one played.
        AudioSource source = Monologues(Entry("a", a, delay: 1), Entry("a", Clip(5)), Entry("once", once, true));
        MonologueManager manager = MonologueManager.Instance;

        manager.PlayMonologue("a");
        Assert.Equal((a, true), (source.clip, source.isPlaying));
        // The delay event fires at 1 s, not at 0.75 s.
        Run(0.75f);
        Assert.Empty(log);
        Step();
        Assert.Equal(new[] { "a delay" }, log);
        // At 2 s the clip has stopped, but "a end" is logged one step later.
        Run(1);
        Assert.False(source.isPlaying);
        Step();
        Assert.Equal(new[] { "a delay", "a end" }, log);

        // Starting "once" a step after "a" restarts the shared source on the new clip from 0. The
        // delay event of "a" still fires 1 s after its own start, but its end event never does.
        manager.PlayMonologue("a");
        Step();
        manager.PlayMonologue("once");
        Assert.Equal((once, 0f), (source.clip, source.time));
        Run(1.5f);
        // PlayOnlyOnce refuses a second "once", and an unknown key does nothing, so the source
        // stays silent.
        manager.PlayMonologue("once");
        manager.PlayMonologue("missing");
        Assert.False(source.isPlaying);
        // "a", cut off by "once", does not end with it.
        Assert.Equal(new[] { "a delay", "a end", "once delay", "a delay", "once end" }, log);

        log.Clear();
        manager.PlayMonologue("a");
        // Resetting "a" right after starting it stops the source and cancels its pending delay
        // event.
        manager.ResetLastTimePlayed("a");
        Assert.False(source.isPlaying);
        Run(2);
        Assert.DoesNotContain("a delay", log);
    }

    [Fact]
    public void ColliderTriggersPlayForThePlayerEachTimeOrOnce()
    {
        AudioSource source = Monologues(Entry("hint", Clip(1)));
        Collider body = Body(9);
        // Only a collider carrying AutoHandPlayer counts; the bare layer-9 body entered first
        // plays nothing.
        body.gameObject.AddComponent<AutoHandPlayer>();

        // MonologueColliderTrigger plays on every entry and MonologueColliderStay only on the
        // first; Run(2) lets the 1 s clip end between entries. The second object plays on its
        // first entry even though "hint" was played before, so its once-only rule is kept per
        // trigger.
        foreach (bool every in new[] { true, false })
        {
            GameObject go = Inactive("Trigger");
            Host.Set(every ? (object)go.AddComponent<MonologueColliderTrigger>() : go.AddComponent<MonologueColliderStay>(), "monologueKey", "hint");
            go.SetActive(true);
            Enter(go, Body(9));
            Assert.False(source.isPlaying);
            for (int i = 0; i < 2; i++)
            {
                Enter(go, body);
                Assert.Equal(every || i == 0, source.isPlaying);
                Run(2);
            }
        }
    }

    [Fact]
    public void ObjectTriggerActsWhenTheCameraComesIntoView()
    {
        AudioSource source = Monologues(Entry("look", Clip(1)));
        Transform camera = new GameObject("Camera").transform;
        var texts = new TextMeshProUGUI[3];
        // Three signs 100 apart: Both with playOnlyOnce, Audio and Text without.
        for (int sign = 0; sign < 3; sign++)
        {
            GameObject go = Inactive("Sign");
            go.transform.position = new Vector3(100 * sign, 0, 0);
            texts[sign] = new GameObject("Canvas").AddComponent<TextMeshProUGUI>();
            // Mode values 2, 0 and 1 go with the signs Both, Audio and Text, in that order; only
            // sign 0 sets playOnlyOnce.
            Add<ObjectTrigger>(go, "playerCamera", camera, "mode", new[] { 2, 0, 1 }[sign], "monologueKey", "look", "playOnlyOnce", sign == 0,
                "monologueCanvas", texts[sign].gameObject.AddComponent<Canvas>(), "monologueText", texts[sign], "textToDisplay", "Read me");
            go.SetActive(true);
        }

        // In front and in range, too far, too far aside, too high, behind.
        Vector3[] around = { new(0, 1, 3), new(0, 0, 6), new(3, 0, 3), new(0, 3, 3), new(0, 0, -3) };
        // Each position is shifted by its sign's x, so only that sign is near the camera. Only the
        // first position counts as in view. The canvas shows for the Both and Text signs. Audio
        // plays for the Audio sign, and for the Both sign on its first pass only, since
        // playOnlyOnce limits the audio but not the text.
        for (int sign = 0; sign < 3; sign++)
            for (int pass = 0; pass < 2; pass++)
                foreach (Vector3 at in around)
                {
                    camera.position = at + new Vector3(100 * sign, 0, 0);
                    Step();
                    bool inside = at == around[0];
                    Assert.Equal(inside && sign != 1, texts[sign].GetComponent<Canvas>().enabled);
                    Assert.Equal(inside && (sign == 1 || (sign == 0 && pass == 0)), source.isPlaying);
                    // The audio-only sign never receives the display text.
                    Assert.Equal(sign == 1 ? "" : "Read me", texts[sign].text);
                    // One second lets the 1 s clip finish before the next position.
                    Run(1);
                }
    }
}
