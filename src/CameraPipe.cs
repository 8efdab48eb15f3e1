/*
 * Runs a click-driven minigame round. Start activates the first configured level through Init,
 * which stops other running levels, resets the counters, gathers the frog-tagged AIs and starts a
 * coroutine that slowly refills the magic meter. Each frame, Update dispatches on the game state.
 * While playing, releasing the left mouse button over a collider spends one click's worth of
 * magic, and the hit point is passed to every frog's Pipe in that same frame. Other scripts report
 * results through UpScore and KillScore, which can switch the state to victory or gameover.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



[System.Serializable]
public class LevelMiniGame
{
    public AISystem level;
    public float timeFullFilling;
    public float countMagic;
    public int maxCountClick;
    public int countKilledToGameOver;
    public int maxLenghtCircle;
    public int countToVictory;
}

public class CameraPipe : MonoBehaviour {

    public GText gtext_score;
    private SoundControl sounds;

    public List<LevelMiniGame> levels = new List<LevelMiniGame>();
    public float timeLifeEffectHole = 2f;
    public string clickMagicSound = "frogs_horn";
    public GameObject effectHole;
    public GameObject clickEffect;

    public MagicLine magicLine;
    public GameObject magic_cut_effect;
    public GameObject magic_full_effect;
	public GameObject magic_line_root;
    public AudioSource fullMagicSound;
    public AudioSource mainMusic;
    public AudioSource gameOverMusic;
    public AudioSource victoryMusic;

	private Camera cam;
	private Transform transf;

	private Vector3 posPipe;
    private bool isPipe = false;
    private bool activeHole = false;
	private StateGame stateGame = StateGame.load;
    private LevelMiniGame mLevel;
    
    private IdCursor cursor;
    
	private int scoreFrog = 0;
    private int killFrog = 0;
	private int maxScore = 0;

    private float priceOneClick = 0f;
    private float timeFilling;
	private bool victory=false;
    



    /// <summary>
    /// Frog AIs gathered by tag in Init; each one receives every accepted click point.
    /// </summary>
    List<FrogMiniGameAI> hare = new List<FrogMiniGameAI>();

	public static int minigameNumber = 1;

    void Write3Dtext()
    {
        // Skipped until Init has chosen a level; otherwise shows score over target, e.g. "3/10".
        if (mLevel == null) return;
        gtext_score.RewriteText(""+scoreFrog+"/"+mLevel.countToVictory);
    }
    
	
	// Use this for initialization
	void Start () {
        sounds = GameObject.FindObjectOfType(typeof(SoundControl)) as SoundControl;

		stateGame = StateGame.load;
		cam = Camera.main;
		transf = cam.transform;
		Init (1);

		if (mainMusic) {
			mainMusic.Play();
		}
    }

	/// <summary>
	/// The level argument is one-based. mLevel is not cleared first, so if no entry matches, the
	/// previously chosen level stays in use.
	/// </summary>
	void Init(int level){
        for (int i = 0; i < levels.Count; i++)
        {
            if (levels[i].level != null)
            {
                // A level is stopped and hidden only if both its object is active and it reports
                // IsActive.
                if (levels[i].level.gameObject.active && levels[i].level.IsActive)
                {
                    levels[i].level.Stop();
                    levels[i].level.gameObject.active = false;
                }
                if (level - 1 == i)
                {
                    levels[i].level.gameObject.active = true;
                    levels[i].level.Init();
                    mLevel = levels[i];
                }
            }
        }
        if (mLevel != null && mLevel.level != null)
        {
            // Magic is measured out of 100, so maxCountClick 5 gives 20 per click. With 0 the
            // price becomes infinite, and no click is ever allowed.
            priceOneClick = 100f / mLevel.maxCountClick;
            magicLine.AddMagic(mLevel.countMagic);
            // The setting is divided by 1000 and used as the coroutine's wait in seconds, e.g. 500
            // waits 0.5 s between refills.
            timeFilling = mLevel.timeFullFilling / 1000f;

            isPipe = false;
            scoreFrog = 0;
            killFrog = 0;

            maxScore = mLevel.level.GetListObjects.Count;

            GameObject[] objs = GameObject.FindGameObjectsWithTag("frog");
            hare.Clear();
            foreach (GameObject e in objs)
            {
                hare.Add(e.GetComponent<FrogMiniGameAI>());
            }

            stateGame = StateGame.play;
            StartCoroutine("MagicFilling", timeFilling);
        }
        else
        {
            Debug.LogError("Level not found!");
        }
        Write3Dtext();
    }
	
	void Update () {
		if(stateGame==StateGame.play){
			Playing();
		}
		if(stateGame==StateGame.victory){
			Victory();
		}
		if(stateGame==StateGame.gameover){
			GameOver();
		}
	}
	
	enum StateGame {
		load,
		play,
		pause,
		gameover,
		victory
	}
	
	void Playing(){
        // A click is allowed only if magic stays strictly above zero afterwards: with 20 left and
        // a price of 20, the cursor is magicOff.
        if (magicLine.CountMagic - priceOneClick > 0)
        {
            cursor = IdCursor.magicOn;
        }
        else
        {
            cursor = IdCursor.magicOff;
        }

		if (Input.GetMouseButtonUp(0) && cursor == IdCursor.magicOn)
        {

            // Get the user click
			Vector3 pos = ToRay(transf.position);
			// A zero vector means no usable hit (a miss or the menu collider), so a real hit
			// exactly at the origin is also ignored.
			if(pos != Vector3.zero){
                if (clickMagicSound != null)
                {
                    
                        sounds.PlaySound(clickMagicSound, Input.mousePosition);
                    
                }

                if (clickEffect)
                {
                    GameObject clickEffectNew = Instantiate(clickEffect) as GameObject;
                    clickEffectNew.transform.position = pos;
                }

                if (magic_line_root && magic_line_root.animation)
                {
                    magic_line_root.animation["rotBottle"].wrapMode = WrapMode.Once;
                    magic_line_root.animation.Play("rotBottle");
                }

				magicLine.MinusMagic(priceOneClick);
				posPipe = pos;
				isPipe = true;
				cursor = IdCursor.click; //mode pipe
			}
		}

		// The click point is delivered in the same frame it was accepted, and the flag is cleared
		// so each frog gets it once.
		if(isPipe){
			isPipe = false;
			foreach(FrogMiniGameAI f in hare){
				// Frogs destroyed since Init compare equal to null in Unity and are skipped.
				if(f!=null) {
					f.Pipe(posPipe);
				}
			}
		}
	}
	
	void Victory(){
        // Update calls this every frame in the victory state, so the flag limits the map and UI
        // changes to one run.
        if (victory) return;

        PuzzlePicture.singleton.ShowMap();
		UIControl3D[] ui = GameObject.FindObjectsOfType(typeof(UIControl3D)) as UIControl3D[];
		foreach(UIControl3D u in ui){
			u.SetEnabled(false);
		}
		victory=true;
	}
	
	void GameOver(){
        // Called every frame for as long as the state stays gameover.
        GenericMinigameLogic.I.LoseDialogue();
	}

	void Reload(){
		Init(1);
	}
	
	IEnumerator MagicFilling(float time){
		while(true) {

            if (magic_cut_effect)
            {
                // The cut effect shows only while magic is strictly between 20 and 90.
                if (magicLine.CountMagic > 20 && magicLine.CountMagic < 90)
                {
                    magic_cut_effect.active = true;
                }
                else
                {
                    magic_cut_effect.active = false;
                }
            }

            if (magic_full_effect && magic_full_effect.particleEmitter)
            {
                if (magicLine.CountMagic == 100)
                {
                    // The full-magic sound plays only on the step where emission switches on, not
                    // on every tick at 100.
                    if (!magic_full_effect.particleEmitter.emit && fullMagicSound)
                    {
                        fullMagicSound.Play();
                    }
                    magic_full_effect.particleEmitter.emit = true;
                }
                else
                {
                    magic_full_effect.particleEmitter.emit = false;
                }
            }

			magicLine.AddMagic (0.1f);
			yield return new WaitForSeconds (time);
		}
	}
	
	Vector3 ToRay(Vector3 fromPos){
		RaycastHit hit = new RaycastHit();
		Ray ray = base.camera.ScreenPointToRay(Input.mousePosition);
		// Rays reach at most 1200 units; a hit on the object named menu_window_collider counts as
		// no hit.
		if (Physics.Raycast (ray, out hit, 1200)) {
			if(hit.transform.name!="menu_window_collider") {
				return hit.point;
			}
		}
		return Vector3.zero;
	}
	//score to increase
	public void UpScore(){
		scoreFrog+=1;
        Write3Dtext();

		if(effectHole){
			if(!effectHole.active){
				// activeHole records that this script switched the effect on, so OffEffectHole
				// deactivates only what it activated.
				activeHole=true;
				effectHole.active=true;
			}
			if(effectHole.particleEmitter){
				effectHole.particleEmitter.emit=true;
			}
			
			// Each score schedules its own switch-off after timeLifeEffectHole seconds.
			Invoke("OffEffectHole", timeLifeEffectHole);
		}
		ChangeScore();
		IsVictory();
	}

	private void OffEffectHole(){
		if(activeHole){
			effectHole.active=false;
			activeHole=false;

		}
		if(effectHole.particleEmitter) effectHole.particleEmitter.emit=false;
	}

	private bool IsGameOver(){
		if(killFrog>=mLevel.countKilledToGameOver){
			stateGame = StateGame.gameover;
			if(mainMusic) mainMusic.Stop();
			if(gameOverMusic) gameOverMusic.Play();
			return true;
		}
		return false;
	}

	private bool IsVictory(){
		if(scoreFrog>=mLevel.countToVictory){
			stateGame = StateGame.victory;
			if(mainMusic) mainMusic.Stop();
			if(victoryMusic) victoryMusic.Play();
			return true;
		}
		return false;
	}

	//score to decrease
	public void KillScore(){
		killFrog+=1;
		ChangeScore();
		// Game over is checked first, so victory can only be declared if the kill limit has not
		// been reached.
		if(!IsGameOver()) IsVictory();

	}

	public int Score{
		get{return scoreFrog;}
	}
	public int MaxScore{
		get{return maxScore;}
	}
	public IdCursor Cursor{
		get{ return cursor;}
	}
	public void ChangeScore () {


	}
};
