/*
 * Singleton that plays named sound effects and music through a fixed pool of sixteen AudioSources
 * created in Start. Each public On method passes its SoundSettings to PlaySound. PlaySound drops
 * the request if its sound or music toggle is off or the clip is null, scales the volume and
 * queues it. Update then gives queued sounds to idle sources, starting each at once or at a
 * scheduled DSP time. Requests that find no idle source wait for a later frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// The game start sound is the one request treated as music: it uses the music toggle and
    /// MusicVolume and ignores its configured delay.
    /// </summary>
    public void OnGameStart() { PlaySound( GameStart, 0.0f, true );}
    public void OnButtonDown()      { PlaySound( ButtonDown ); }
    public void OnButtonUp()        { PlaySound( ButtonUp ); }
    public void OnPlayButtonDown()  { PlaySound( PlayButtonDown ); }
    public void OnPlayButtonUp()    { PlaySound( PlayButtonUp ); }
    /// <summary>
    /// Plays the down sound with its own delay and the up sound 0.15 s later, giving a full click
    /// from one call.
    /// </summary>
    public void OnButtonPress() { PlaySound( ButtonDown ); PlaySound( ButtonUp, 0.15f, false ); }
    public void OnTokenInteract()   { PlaySound( TokenInteract ); }
    public void OnTokenDrop()       { PlaySound( TokenDrop ); }
    public void OnTokenRotate( bool reverse ) { PlaySound( reverse ? TokenRotate2 : TokenRotate1 ); }
    public void OnClearLine( int linesCleared )
    {
        // The index is clamped to the array, so one line picks element 0 and counts past the end
        // reuse the last entry. The closing sound waits 0.1 s plus 0.1 s per line, e.g. 0.4 s for
        // three lines.
        PlaySound( LineCleared[ Mathf.Clamp( linesCleared - 1, 0, LineCleared.Length - 1 ) ] );
        PlaySound( LineClearedEnd, 0.1f + linesCleared * 0.1f, false );
    }
    public void OnTileSnap()        { PlaySound( TileSnap ); }
    public void OnCannotDrop()      { PlaySound( CannotDrop ); }
    public void OnHintDrop()        { PlaySound( HintDrop ); }
    public void OnHintTurn()        { PlaySound( HintTurn ); }
    public void OnHintUndo()        { PlaySound( HintUndo ); }
    public void OnBoardConstruct()  { PlaySound( BoardConstruct ); }
    public void OnBoardDeconstruct() { PlaySound( BoardDeconstruct ); }
    public void OnBoardSwitch()     { PlaySound( BoardSwitch ); }
    public void OnRewardElement()   { PlaySound( RewardElement ); }
    public void OnFacebookTwitter() { PlaySound( FacebookTwitter ); }
    public void OnPlayButton()      { PlaySound( PlayButton ); }
    public void OnEndGamePanelOpen() { PlaySound( EndGamePanelOpen ); }
    public void OnEndGamePanelClose() { PlaySound( EndGamePanelClose ); }
    public void OnPuzzleComplete()  { PlaySound( PuzzleComplete ); }
    public void OnUndoClearLine()   { PlaySound( UndoClearLine ); }
    public void OnUndoMove()   { PlaySound( UndoMove ); }
    public void OnUndoDrop()   { PlaySound( UndoDrop ); }
    public void OnLogoAnimation()   { PlaySound( LogoAnimation ); }
    public void OnPayCredits()      { PlaySound( PayCredits ); }
    public void OnUnlockAnimation() { PlaySound(UnlockAnimation); }

    public void OnStartCredits()    { PlaySound( Credits ); }
    /// <summary>
    /// Stops every pool source that is playing the Credits clip; requests still waiting in the
    /// queue are not affected.
    /// </summary>
    public void OnStopCredits()     
    {
        for ( int i = 0; i < m_AudioSources.Length; ++i )
        {
            AudioSource audioSource = m_AudioSources[ i ];
            if ( audioSource.isPlaying && audioSource.clip == Credits.AudioClip )
            {
                audioSource.Stop();
            }
        }
    }

    void Start()
    {
        // Fills the pool with sixteen AudioSource components on this object; AcquireAudioSource
        // and OnStopCredits read these entries.
        for ( int i = 0; i < m_AudioSources.Length; ++i )
        {
            m_AudioSources[ i ] = gameObject.AddComponent<AudioSource>();
        }
    }

    void PlaySound( SoundSettings sound )
    {
        // The one-argument form uses the sound's configured delay and treats the sound as an
        // effect.
        PlaySound( sound, sound.Delay, false );
    }

    void PlaySound( SoundSettings sound, float delay, bool music )
    {
        // The music flag decides which toggle gates the request and which volume multiplier
        // applies below.
        if ( !music && !GameInfo.Instance.IsSoundFXEnabled() )
        {
            return;
        }

        if ( music && !GameInfo.Instance.IsMusicEnabled() )
        {
            return;
        }

        if ( sound.AudioClip == null )
        {
            return;
        }

        AudioClip clip =  sound.AudioClip;
        // Final volume is the per-sound volume times the category volume, e.g. 0.8 with SFXVolume
        // 0.5 gives 0.4.
        float volume = sound.Volume * ( music ? MusicVolume : SFXVolume );

        // Playback happens in Update; this only queues the request.
        m_ScheduledSounds.Add( new ScheduledSound( clip, volume, delay, sound.Pitch ) );
    }

    void Update()
    {
        for ( int i = 0; i < m_ScheduledSounds.Count; ++i )
        {
            ScheduledSound sound = m_ScheduledSounds[ i ];

            AudioSource source = AcquireAudioSource();
            if ( !source )
            {
                // With no idle source left, the sounds already started (indices below i) are
                // removed, and the rest stay queued for the next frame's Update.
                m_ScheduledSounds.RemoveRange( 0, i );
                return;
            }

            source.clip = sound.m_Clip;
            source.volume = sound.m_Volume;
            source.pitch = sound.m_Pitch;
            // A negative pitch plays backwards, so playback starts at the last sample to cover the
            // whole clip.
            source.timeSamples = source.pitch >= 0.0f ? 0 : source.clip.samples - 1;

            if ( sound.m_Delay > 0.0f )
            {
                // Delayed sounds are scheduled on AudioSettings.dspTime, the audio system clock,
                // the delay in seconds from now.
                double startTime = AudioSettings.dspTime + sound.m_Delay;
                source.PlayScheduled( startTime );
                source.SetScheduledStartTime( startTime );
            }
            else
            {
                source.Play();
            }
        }

        // Every queued sound got a source this frame, so the queue is emptied.
        m_ScheduledSounds.Clear();
    }

    AudioSource AcquireAudioSource()
    {
        // Returns the first source that is not playing, scanning in pool order, or null if all
        // sixteen are busy.
        for ( int i = 0; i < m_AudioSources.Length; ++i )
        {
            AudioSource source = m_AudioSources[ i ];
            if ( !source.isPlaying )
            {
                return source;
            }
        }

        return null;
    }

    public static float DbToLinear( float db )
    {
        // Raises the input to the power 1/log4(10), about 0.602. LinearToDb applies the reciprocal
        // power, about 1.661, so for non-negative values each undoes the other.
        return Mathf.Pow( db, DB_TO_LINEAR_POWER );
    }

    public static float LinearToDb( float linear )
    {
        // For example, 0.5 becomes about 0.316.
        return Mathf.Pow( linear, LINEAR_TO_DB_POWER );
    }

    /// <summary>
    /// Calls are removed at compile time unless DEBUG_SOUND_MANAGER is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_SOUND_MANAGER")]
    void DebugLog( AudioSource source, string message )
    {
        string text = Time.frameCount + ": ";

        int sourceIndex = 0;
        // If the source is not in the pool, sourceIndex ends at the pool length.
        for ( ; sourceIndex < m_AudioSources.Length; ++sourceIndex )
        {
            if ( m_AudioSources[ sourceIndex ] == source )
            {
                break;
            }
        }

        if ( source != null )
        {
            text += string.Format( "{0}; clip = {1}; volume = {2}; source = {3}", message, source.clip.name, source.volume, sourceIndex );
        }
        else
        {
            text += message;
        }

        Debug.Log( text );
    }

    static readonly int NUM_AUDIO_SOURCES = 16;
    static readonly float DB_TO_LINEAR_POWER = 1.0f / Mathf.Log( 10.0f, 4.0f );
    static readonly float LINEAR_TO_DB_POWER = Mathf.Log( 10.0f, 4.0f );

    public float SFXVolume = 1.0f;
    public float MusicVolume = 1.0f;
    public float PauseMusicVolume = 1.0f;

    /// <summary>
    /// Slots stay null until Start fills them.
    /// </summary>
    AudioSource[] m_AudioSources = new AudioSource[ NUM_AUDIO_SOURCES ];

    /// <summary>
    /// One pending playback request, with the final volume already worked out by PlaySound.
    /// </summary>
    struct ScheduledSound
    {
        public ScheduledSound( AudioClip clip, float volume, float delay, float pitch )
        {
            m_Clip = clip;
            m_Volume = volume;
            m_Delay = delay;
            m_Pitch = pitch;
        }

        public AudioClip    m_Clip;
        public float        m_Volume;
        public float        m_Delay;
        public float        m_Pitch;
    }
    List<ScheduledSound> m_ScheduledSounds = new List<ScheduledSound>();

    public static SoundManager Instance { get { return m_Instance; } }

    public SoundSettings GameStart;
    public SoundSettings ButtonDown, ButtonUp;
    public SoundSettings PlayButtonDown, PlayButtonUp;
    public SoundSettings TokenInteract;
    public SoundSettings TokenDrop;
    public SoundSettings TokenRotate1;
    public SoundSettings TokenRotate2;
    public SoundSettings[] LineCleared;
    public SoundSettings LineClearedEnd;
    public SoundSettings TileSnap;
    public SoundSettings CannotDrop;
    public SoundSettings HintDrop;
    public SoundSettings HintTurn;
    public SoundSettings HintUndo;
    public SoundSettings BoardConstruct;
    public SoundSettings BoardDeconstruct;
    public SoundSettings BoardSwitch;
    public SoundSettings RewardElement;
    public SoundSettings FacebookTwitter;
    public SoundSettings PlayButton;
    public SoundSettings EndGamePanelOpen;
    public SoundSettings EndGamePanelClose;
    public SoundSettings PuzzleComplete;
    public SoundSettings UndoClearLine;
    public SoundSettings UndoMove;
    public SoundSettings UndoDrop;
    public SoundSettings LogoAnimation;
    public SoundSettings PayCredits;
    public SoundSettings UnlockAnimation;
    public SoundSettings Credits;

    static SoundManager m_Instance;
    void Awake()
    {
        // Instance returns whichever SoundManager ran Awake most recently.
        m_Instance = this;
    }
}
