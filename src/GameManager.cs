/*
 * Keeps one GameManager alive across scene loads and exposes it through the static thisInstance,
 * so every scene shares its loading object, status slots, cheat data and sound manager. The first
 * instance to wake claims the slot. It then sets up DataHandler's roots and the SoundManager from
 * sibling BGM and SE packages, and survives scene changes. Any later copy destroys its own
 * GameObject. ChangeScene records the scene being left before it loads the next one.
 */
using UnityEngine;
using MiniJSON;
using Maiden;
using Maiden.Status;
using Maiden.Status.Master;
using Maiden.Script;
using Maiden.Skill;
using Maiden.Dear;
using Maiden.Quest;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Cheat overrides read by LoadingManager; a null field there means the normal default data is
    /// loaded instead.
    /// </summary>
    public class CheatData
    {
        public StatusBase CharacterStatus;
        public Enemies EnemyStatus;
        public string SkillSelectJsonPath;
        public int? storyNumber;
    }

    /// <summary>
    /// Shared status between scenes
    /// </summary>
    public static GameManager thisInstance = null;


    void Awake()
    {
        // Only the first instance runs the setup; a copy placed in a later scene finds the slot
        // taken and removes itself.
        if (thisInstance == null)
        {
            thisInstance = this;
            //シーンが変わっても消さない。
            initStatus();
            initDataHandler();
            initSoundManager(
                GetComponent<BGMResourcePackage>(),
                GetComponent<SEResourcePackage>());
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        // Runs on every woken instance, so the kept one starts with all cheat fields null.
        this.cheatData = new CheatData();
    }

    /// <summary>
    /// Load Status
    /// </summary>
    void initStatus()
    {
        characterStatusBase = null;
    }

    void initDataHandler()
    {
        DataHandler.roots["Resources"] = "Common/json";
        DataHandler.root_types["Resources"] = DataHandler.RootType.Resources;
        DataHandler.roots["persistentDataPath"] = Application.persistentDataPath;
        DataHandler.default_root_name = "Resources";
        DataHandler.remote_source = "http://develop01.dev.example/";
    }

    void initSoundManager(
        ResourcePackage<AudioClip> bgm_clips, ResourcePackage<AudioClip> se_clips)
    {
        if (this.soundManager == null)
        {
            this.soundManager = GetComponent<SoundManager>();
            if (bgm_clips != null)
            {
                this.soundManager.SetBGMs(bgm_clips, true);
            }
            if (se_clips != null)
            {
                this.soundManager.SetSEs(se_clips, true);
            }
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public object loadingObject { get; set; }
    public StatusBase characterStatusBase { get; set; }
    public StatusBase enemyStatusBase { get; set; }
    public string oldLoadLevelName { get; private set; }
    public CheatData cheatData { get; set; }
    public SoundManager soundManager { get; private set; }

    public void ChangeScene(string SceneName)
    {
        //oldSceneに今いるシーンを代入。
        oldLoadLevelName = Application.loadedLevelName;

        //新しいシーンに移動する。
        Application.LoadLevel(SceneName);
        Debug.Log("oldScene:" + oldLoadLevelName);
        Debug.Log("Go!" + SceneName);
    }

}
