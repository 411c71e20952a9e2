/*
 * Central access point: Awake stores this component in the static inst, and other code reaches the
 * game controller, player data, ad and sound managers through it. Each manager is a component on
 * this same GameObject, cached in Awake. Awake also sets SpriteResolver's scale factor for wide
 * screens and fills the analytics tracker's app identity fields.
 */
using UnityEngine;

public class Engine : MonoBehaviour
{
    public static Engine inst;

    private GameController _gameController;
    private PlayerDataManager _playerDataManager;
    private AdManager _adManager;
    private SoundManager _soundManager;

    void Awake()
    {
        inst = this;

        // Screens wider than 800 pixels get scale factor 2; narrower ones leave it at whatever
        // value it already holds.
        if(Screen.width > 800)
        {
            SpriteResolver.scaleFactor = 2;
        }

        _gameController = GetComponent<GameController>();
        _playerDataManager = GetComponent<PlayerDataManager>();
        _adManager = GetComponent<AdManager>();
        _soundManager = GetComponent<SoundManager>();

        // The tracker component has to be on this GameObject; its bundle id, version and product
        // name are copied from Application.
        var tracker = GetComponent<GoogleAnalyticsV3>();
        tracker.bundleIdentifier = Application.bundleIdentifier;
        tracker.bundleVersion = Application.version;
        tracker.productName = Application.productName;
    }

    /// <summary>
    /// Each property returns the cached reference, re-fetching it with GetComponent when it is
    /// null, which covers a read before Awake; Unity's overloaded null check also counts a
    /// destroyed component as null.
    /// </summary>
    public GameController gameController
    {
        get
        {
            if (_gameController == null)
            {
                _gameController = GetComponent<GameController>();
            }

            return _gameController;
        }
    }

    public PlayerDataManager playerDataManager
    {
        get
        {
            if (_playerDataManager == null)
            {
                _playerDataManager= GetComponent<PlayerDataManager>();
            }

            return _playerDataManager;
        }
    }

    public AdManager adManager
    {
        get
        {
            if (_adManager == null)
            {
                _adManager = GetComponent<AdManager>();
            }

            return _adManager;
        }
    }

    public SoundManager soundManager
    {
        get
        {
            if (_soundManager == null)
            {
                _soundManager = GetComponent<SoundManager>();
            }

            return _soundManager;
        }
    }
}
