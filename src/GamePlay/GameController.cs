/*
 * Runs one run of the game: Start gets the scene, subscribes to the path's node-trim handler,
 * shows the countdown object and sets up sounds, and finishCountDown switches to Play. While in
 * Play, each Update moves the player along the path by velocity times frame time, schedules
 * special items, raises speed at distance thresholds and turns swipes into jump, roll, grovel or
 * turn requests. A death comes from MovePlayer reaching an End node or from collisions that
 * PlayerCollider forwards. CallEndGame enters End only once, shows the game-over object and after
 * three seconds passes the distance to the continue scene. ContinueGame resets the path and player
 * and restarts the countdown.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace GamePlay {

public class GameController : MonoBehaviour {
    [SerializeField]
    private float _velocity;
    [SerializeField]
    private PathController _path;
    [SerializeField]
    private PlayerController _player;
    [SerializeField]
    private float _distance;
    [SerializeField]
    private float _increase;
    [SerializeField]
    private GameObject _prefabGameOver;
    [SerializeField]
    private GameObject _prefabCountdown;

    /// <summary>
    /// Update only does work in Play; Countdown and End leave the player still.
    /// </summary>
    private GameState _state;
    /// <summary>
    /// Holds whichever countdown or game-over object is on screen, so it can be destroyed when the
    /// state changes.
    /// </summary>
    private GameObject _tempObj;
    /// <summary>
    /// Total distance at which the next special item is placed.
    /// </summary>
    private float _distanceSpecialItem;

    /// <summary>
    /// The AudioSources are only created when this is true, so every Play call is guarded by it.
    /// </summary>
    private bool _isSoundOn;
    private AudioSource _bgMusic;
    private AudioSource _sOrigiri;
    private AudioSource _sHit;
    private AudioSource _sDie;
    private AudioSource _sJump;
    private AudioSource _sRoll;

    private kGameScene _gameScene;
    /// <summary>
    /// Total distance run. It is used as the score and as the result, and ContinueGame keeps it, so
    /// the score carries on after a continue.
    /// </summary>
    private float _currDistance ;


    /////////////////////////////////////////////class start///////////////////////////////////////////////
    private void Start ()
    {
               // The cast requires the current scene to be a kGameScene.
               _gameScene = (kGameScene)kSceneManager.GetCurrentScene();  
               _gameScene.setGems(kCommon.getGem());

            // Must be subscribed before the path trims its nodes, so the player's node index
            // shifts by the same count.
            _path.handler += HandlePathDelegate;
            _currDistance = 0;

    	    _state = GameState.Countdown;
    	    _tempObj = Instantiate(_prefabCountdown) as GameObject;
            // Random.Range with ints excludes the maximum, so the first item is due at 80 to 99
            // units.
            _distanceSpecialItem = Random.Range(80, 100);

    	    SetupSound();
    }
    /////////////////////////////////////////////class update //////////////////////////////////////////////
    bool m_isTouchBegin = false;
    Vector2 m_posB, m_posE;
    void Update () {
        switch (_state) {
            case GameState.Play:

                // For example, velocity 10 at 0.016 s per frame gives 0.16 units this frame.
                float distance = Time.deltaTime * _velocity;
                // False means the player reached an End node of the path.
                if (!_path.MovePlayer(ref _player, distance)) {
                    // Die
                    if (_isSoundOn) {
                        _sDie.Play();
                    }

                    CallEndGame(PlayerState.Die);
                    return;
                }

                bool needSpecialItem;
                // The check uses the distance from before this frame's step, and the next item is
                // scheduled 80 to 99 units further on.
                if (_currDistance >= _distanceSpecialItem) {
                    needSpecialItem = true;
                    _distanceSpecialItem = _currDistance + Random.Range(80, 100);
                } else {
                    needSpecialItem = false;
                }
                // Moves the path's own marker by the same step, removes obstacles it has passed
                // and places the item if requested.
                _path.UpdatePath(distance, needSpecialItem);
                _currDistance += distance;

                if (_currDistance >= _distance) {
                    _distance = _distance * _increase;
                    _velocity += 0.2f;
                    
                    _player.SpeedUp();

                    // Obstacle spacing shrinks by one node per threshold but stops at 5. It only
                    // affects sections that are built later.
                    if (_path.obsDistanceNode > 5) {
                        _path.obsDistanceNode--;
                    }
                }

                // The score is truncated to whole units.
                _gameScene.setScore( (int)_currDistance );

                #region Handle Touch
                // Only the first touch is read.
                if (Input.touchCount != 0) {
                    if (Input.GetTouch(0).phase == TouchPhase.Began) {
                        m_posB = Input.GetTouch(0).position;
                        m_isTouchBegin = true;
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Moved && m_isTouchBegin) {
                        m_posE = Input.GetTouch(0).position;

                        // Reuses distance as the swipe length in screen pixels; a swipe must
                        // exceed 40 before it counts.
                        distance = Vector2.Distance(m_posB, m_posE);
                        if (distance > 40) {
                            m_isTouchBegin = false;

                            // The slope is multiplied by Mathf.Rad2Deg with no atan, so a value
                            // over 60 means a slope steeper than about 1.05,
                            // roughly 46 degrees. A purely vertical swipe divides by zero and
                            // gives infinity, which still counts as vertical.
                            float k = (m_posE.y - m_posB.y)/(m_posE.x - m_posB.x);
                            float a = Mathf.Rad2Deg * k;

                            if (Mathf.Abs(a) > 60) { // In y - axis
                                if (m_posE.y > m_posB.y) { // Up
                                    if (_isSoundOn) {
                                        _sJump.Play();
                                    }

                                    _player.Jump();
                                } else { // Down
                                    if (_isSoundOn) {
                                        _sRoll.Play();
                                    } 

                                    // Index 0 is the oldest stored obstacle. A down swipe picks
                                    // the move that matches it, and with a Normal obstacle or none
                                    // it picks grovel or roll at 50/50.
                                    ObstacleType type = _path.GetObsTypeAt(0);
                                    if (type == ObstacleType.Hole) {
                                        _player.Grovel();
                                    } else if (type == ObstacleType.Roll) {
                                        _player.Roll();
                                    } else {
                                        int ran = Random.Range(0, 100);
                                        if (ran < 50 ) {
                                            _player.Grovel();
                                        } else {
                                            _player.Roll();
                                        }
                                    }
                                }
                            } else { // In x - axis
                                if (m_posE.x > m_posB.x) { // Right
                                    // Only records the wanted turn; PathController applies it once
                                    // the player is on a ListenEvent node.
                                    _player.move = PlayerMove.Right;
                                } else { // Left
                                    _player.move = PlayerMove.Left;
                                }
                            }
                        }

                    }
                }
                #endregion

                break;
            default: 
                break;
        }
	}
    

    /// <summary>
    /// Dispatches on the name of the other object: "obs" is the name Obstacle gives its instances
    /// and "obsE" ends with its own death state. An object named "PlayerController" puts the player
    /// back to Run unless it is in Start.
    /// </summary>
    public void PlayerOnCollisionEnter(Collision ncollision) {
        string name = ncollision.gameObject.name;

        if (name == "obs") {
            if (_isSoundOn) {
                _sHit.Play();
                _sDie.Play();
            }

            CallEndGame(PlayerState.DieObs);
        } else if (name == "obsE") {
            if (_isSoundOn) {
                _sHit.Play();
                _sDie.Play();
            }

            CallEndGame(PlayerState.DieEndObs);
        } else if (name == "PlayerController") {
            if (_player.state != PlayerState.Start) {
                _player.state = PlayerState.Run;
            }
        }
    }

    /// <summary>
    /// Only objects named SpecialItem count. The gem total is raised and shown, and the item is
    /// moved below ground to hide it rather than destroyed, so UpdatePath can reposition it later.
    /// </summary>
    public void PlayerOnTriggerEnter(Collider other) {
            //gem and speacil_item need to be collect
            // gem diamond
           string name = other.gameObject.name;

           if(name == "SpecialItem")
           {
                if (_isSoundOn) {
                    _sOrigiri.Play();
                }

               kCommon.addGem(1);
               _gameScene.setGems(kCommon.getGem());

               other.gameObject.transform.position = new Vector3(0,-5,0);
               Debug.Log(kCommon.getGem());
           }
    }

    /// <summary>
    ///     xử lý sự kiện kết thúc màn hình đếm giờ
    /// </summary>
    public void finishCountDown() {
        // Removes the countdown object and starts play with the player running.
        Destroy(_tempObj);
        _state = GameState.Play;

        _player.state = PlayerState.Run;
    }

    /// <summary>
    ///     xử lý sự kiện bắt đầu game khi đang game over
    /// </summary>
    public void ContinueGame() {
        // Re-reads the scene and refreshes the gem display before restarting.
        _gameScene = (kGameScene)kSceneManager.GetCurrentScene();
        _gameScene.setGems(kCommon.getGem());

        if (_isSoundOn) {
            _bgMusic.Play();
        }

        _state = GameState.Countdown;

        // Here _tempObj is the game-over object created by CallEndGame.
        Destroy(_tempObj);

        _tempObj = Instantiate(_prefabCountdown) as GameObject;

        // The path must be reset before _player.Reset, because it branches on the death state the
        // player still holds.
        _path.Reset(_player.state);

        if (_player.state == PlayerState.Die) {
            // After a fall the path is rebuilt from scratch, so the player is put back on node 1
            // of the new node list.
            _player.indexPath = 1;
            _player.gameObject.transform.position = _path.GetPosition(1);
        }

        _player.Reset();
    }

    private void 
    HandlePathDelegate(int numberOfNode) {
        // When the path drops n nodes from the front, every later index moves down by n, so the
        // player's index is shifted by the same count.
        _player.indexPath -= numberOfNode;
    }

    private void 
    CallEndGame(PlayerState pState) {
        // Guard so a second death report, such as a collision during the game-over delay, does not
        // end the game again or start another coroutine.
        if (_state != GameState.End) {
            _player.state = pState;
            _state = GameState.End;
            _tempObj = (GameObject)Instantiate(_prefabGameOver);

            StartCoroutine(CallResultScene());
        }
    }

    private void 
    SetupSound() {
        // Each sound gets its own AudioSource on this object. The background music loops at full
        // volume and the effects play once at 0.3.
        _isSoundOn = kSceneManager.GetSound();

        if (_isSoundOn) {
            _bgMusic = gameObject.AddComponent<AudioSource>();
            _bgMusic.volume = 1;
            _bgMusic.loop = true;
            _bgMusic.clip = Resources.Load("Sounds/BGM") as AudioClip;
            _bgMusic.Play();

            _sOrigiri = gameObject.AddComponent<AudioSource>();
            _sOrigiri.loop = false;
            _sOrigiri.volume = 0.3f;
            _sOrigiri.clip = Resources.Load("Sounds/get_item") as AudioClip;
            
            _sHit = gameObject.AddComponent<AudioSource>();
            _sHit.loop = false;
            _sHit.volume = 0.3f;
            _sHit.clip = Resources.Load("Sounds/hit") as AudioClip;

            _sDie = gameObject.AddComponent<AudioSource>();
            _sDie.loop = false;
            _sDie.volume = 0.3f;
            _sDie.clip = Resources.Load("Sounds/die") as AudioClip;

            _sJump = gameObject.AddComponent<AudioSource>();
            _sJump.loop = false;
            _sJump.volume = 0.3f;
            _sJump.clip = Resources.Load("Sounds/jump") as AudioClip;

            _sRoll = gameObject.AddComponent<AudioSource>();
            _sRoll.loop = false;
            _sRoll.volume = 0.3f;
            _sRoll.clip = Resources.Load("Sounds/roll") as AudioClip;
        }
    }

    private IEnumerator 
    CallResultScene() {
          // Waits three seconds of scaled time so the game-over object stays visible.
          yield return new WaitForSeconds(3.0f);
          if (_isSoundOn) {
                _bgMusic.Stop();
          }

          // Hands the truncated total distance to the continue scene.
          kSceneManager.ChangeContinueScene((int)_currDistance);
    }
}
}
