/*
 * Builds and feeds the track as a list of PathNode points. InitPath appends a random number of
 * straight segments from the DataBG1 template, then the DataBG2 junction, each placed by a matrix
 * that carries the last end point and the current heading; it keeps only the last 20 old nodes and
 * reports the trimmed count through handler. MovePlayer walks the player along the nodes and
 * reacts to node types, such as recycling ground tiles, warnings, tutorial hints and End. At a
 * ListenEvent node it applies the player's chosen turn by splicing in a left or right branch and
 * building the next section. UpdatePath moves a separate sphere marker, drops obstacles it has
 * passed and places the special item.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GamePlay {
    /// <summary>
    ///     quản lý việc sinh ra và di chuyển của path
    /// </summary>
    public class PathController : MonoBehaviour {
        [SerializeField]
        private List<GameObject> _prefabObs;
        [SerializeField]
        private List<GameObject> _paths;
        [SerializeField]
        private GameObject _bg2;
        [SerializeField]
        private GameObject _flagGate;
        [SerializeField]
        private GameObject _sphere;
        [SerializeField]
        private GameObject _startObject;
        [SerializeField]
        private GameObject _obsEnd;
        [SerializeField]
        private GameObject _specialItem;

        /// <summary>
        /// Ground-tile moves left in the current section. InitPath sets it to 10 to 14 and then
        /// lowers it by 3. MovePath recycles a tile while it is positive and places _bg2 when it
        /// reaches zero.
        /// </summary>
        private int             _countdown;
        /// <summary>
        /// Shift applied to a recycled tile along the current heading. It equals four tile steps of
        /// 7.058 used in FixPath.
        /// </summary>
        private float           _moveDistance = 28.232f;

        /// <summary>
        /// Templates in local coordinates, loaded from text resources and turned into world nodes
        /// through _matrix.
        /// </summary>
        private List<PathNode>  _bg1Node;
        private List<PathNode>  _bg2Node;
        private List<PathNode>  _bg2LeftNode;
        private List<PathNode>  _bg2RightNode;

        /// <summary>
        /// InitPath calls this with the number of nodes removed from the front, with no null check,
        /// so a subscriber must exist before the first trim.
        /// </summary>
        public PathRemoveTowerDelegate handler;

        /// <summary>
        /// Current heading about Y in degrees. The turn code keeps it at 0, 90, 180 or 270, and
        /// MovePath and FixPath branch on those values.
        /// </summary>
        private Vector3             _rotation;
        /// <summary>
        /// Template-to-world transform. After InitPath it holds the frame at the start of the
        /// junction, which the branch templates reuse.
        /// </summary>
        private Matrix4x4           _matrix;
        private List<PathNode>      _nodes;
        /// <summary>
        /// Index of the last node passed by the sphere marker, not by the player.
        /// </summary>
        private int                 _indexPath;
        /// <summary>
        /// Side of the current section whose turn leads to a dead end, or None.
        /// </summary>
        private PathTurnType        _turnType;

        private List<Obstacle>      _obstacles;
        /// <summary>
        /// Node gap between consecutive obstacles; it starts at 15 and GameController lowers it.
        /// </summary>
        private int                 _obsDistanceNode;
        /// <summary>
        /// Set on a ListenEvent node. While it is true, MovePlayer checks the player's turn each
        /// frame until one is chosen, and InitPath clears it.
        /// </summary>
        private bool                _isListen;

        /// <summary>
        /// True until the first NeedNew node is reached. While it is set, CreateObstacles marks a
        /// tutorial node 7 nodes before each obstacle.
        /// </summary>
        private bool                _isTutorial;

        public int indexPath {
            get {
                return _indexPath;
            } 

            set {
                _indexPath = value;
            }
        }

        public int obsDistanceNode {
            get { 
                return _obsDistanceNode;
            }
            set {
                _obsDistanceNode = value;
            }
        }
        ///////////////////////class function///////////////////////
        #region class function
        // Use this for initialization
        private void Start() {
            _countdown = -1;

            _isTutorial = true;

            _bg1Node = LoadPathNode("Games/Paths/DataBG1");
            _bg2Node = LoadPathNode("Games/Paths/DataBG2");
            _bg2LeftNode = LoadPathNode("Games/Paths/DataBG2_L");
            _bg2RightNode = LoadPathNode("Games/Paths/DataBG2_R");

            _indexPath          = 0;
            _rotation           = Vector3.zero;

            _obsDistanceNode = 15;
            _obstacles = new List<Obstacle>();

            _nodes = new List<PathNode>();
            // With the node list empty, InitPath starts from a Begin node at the origin.
            InitPath(true);
        }

        private void
        OnDrawGizmos() {
            if (_nodes != null) {
                // Draws the node polyline in the editor.
                for (int i = _nodes.Count - 1, j = 0; j < i; j++) {
                    Gizmos.DrawLine(_nodes[j].position, _nodes[j + 1].position);
                }
            }
        }

        private void 
        Update() {
        }
        #endregion
        #region public function
        /// <summary>
        /// Walks the player forward node by node: if the next node is closer than the remaining
        /// distance, the player jumps there and the gap is subtracted; otherwise the index steps
        /// back and the player moves part way. For example, with 0.5 to travel, a node 0.1 away and
        /// then one 1.0 further, the player passes the first and moves 0.4 toward the second.
        /// </summary>
        public bool
        MovePlayer(ref PlayerController player, float distance) {
            Vector3 position    = player.gameObject.transform.position;     // Vi tri hien tai
            Vector3 direction    = Vector3.zero;
            Vector3 endDirect;
            float length;
            int lastIndex           = _nodes.Count - 1;
            int currIndex           = player.indexPath;

            while (currIndex < lastIndex) {
                currIndex++;
                endDirect       = _nodes[currIndex].position;
                direction       = (endDirect - position);
                length          = direction.magnitude;

                if (length < distance) {// Neu nhu khoang cach di chuyen lon hon vi tri 2 node tiep theo
                    position     = endDirect; // Cho vi tri do luon
                    distance -= length;  // Muc tiep theo se la tinh muc di chuyen them theo huong hien tai
                }
                else {  // Else muc di chuyen bay h se nho hon muc cua 2 node
                    currIndex--;
                    position += direction / length * distance;

                    break;
                }
            }

            player.gameObject.transform.position = position; // Mo phong di chuyen
            player.gameObject.transform.forward = direction;

            // indexPath is the last node reached or passed.
            player.indexPath = currIndex;

            switch (_nodes[currIndex].type) {
                case PathNodeType.None:
                break;

                case PathNodeType.NeedNew:
                // Recycles one ground tile, then clears the node type so it does not repeat;
                // reaching it also ends tutorial mode.
                MovePath();
                _nodes[currIndex].type = PathNodeType.None;

                _isTutorial = false;
                break;

                case PathNodeType.ListenEvent:
                _isListen = true;
                break;

                case PathNodeType.Warning:
                kGameScene gameScene = (kGameScene)kSceneManager.GetCurrentScene();
                if (_turnType != PathTurnType.None) {
                    // ShowWarning receives true when the dead end is on the right and false when
                    // it is on the left.
                    gameScene.ShowWarning(!(_turnType == PathTurnType.Left));
                }

                break;

                case PathNodeType.Turorial:
                kGameScene tutor = (kGameScene)kSceneManager.GetCurrentScene();
                ObstacleType oType = GetObsTypeAt(0);
                // The hint depends on the oldest stored obstacle: false for Normal or none, true
                // for Hole or Roll.
                if (oType == ObstacleType.Normal) {
                    tutor.ShowTutorial(false);
                } else {
                    tutor.ShowTutorial(true);
                }


                break;

                case PathNodeType.End:
                Debug.Log("End Game");

                // An End node returns false, which GameController treats as a death.
                return false;
            }

            if (_isListen) {
                 bool isCreateObs       = true;

                switch (player.move) {
                    case PlayerMove.Left:
                    // A left turn subtracts 90 degrees and wraps into 0 to 359.
                    _rotation.y -= 90;
                    if (_rotation.y < 0) {
                        _rotation.y += 360;
                    }

                    lastIndex = _nodes.Count;
                    // Normally the last two junction nodes are replaced by the whole branch
                    // template. If the player is within two nodes of the end, three are removed
                    // and copying skips ahead; for example, currIndex = Count−2 gives rmCount 2,
                    // so three nodes go and copying starts at template index 3.
                    var rmCount = lastIndex - currIndex;
                    if (rmCount <= 2) {
                        _nodes.RemoveRange(lastIndex - 3, 3);
                        rmCount++;
                    }  else {
                        rmCount = 0;
                        _nodes.RemoveRange(lastIndex - 2, 2);
                    }

                    lastIndex = _bg2LeftNode.Count;
                    for (; rmCount < lastIndex; rmCount++) {
                        var left = _bg2LeftNode[rmCount];
                        var newNode = new PathNode();
                        newNode.position = _matrix.MultiplyPoint3x4(left.position);
                        newNode.type = left.type;

                        _nodes.Add(newNode);
                    }

                    // Turning toward the dead-end side places the end obstacle and builds the next
                    // section without obstacles.
                    if (_turnType == PathTurnType.Left) {
                        isCreateObs = false;
                        CreateEndObs();
                    }
                    break;
                    
                    case PlayerMove.Right:
                    _rotation.y += 90;
                    if (_rotation.y >= 360) {
                        _rotation.y -= 360;
                    }

                    lastIndex = _nodes.Count;
                    rmCount = lastIndex - currIndex;
                    if (rmCount <= 2) {
                        _nodes.RemoveRange(lastIndex - 3, 3);
                        rmCount++;
                    }  else {
                        rmCount = 0;
                        _nodes.RemoveRange(lastIndex - 2, 2);
                    }

                    lastIndex = _bg2RightNode.Count;
                    for (; rmCount < lastIndex; rmCount++) {
                        var right = _bg2RightNode[rmCount];
                        var newNode = new PathNode();
                        newNode.position = _matrix.MultiplyPoint3x4(right.position);
                        newNode.type = right.type;

                        _nodes.Add(newNode);
                    }

                    if (_turnType == PathTurnType.Right) {
                        isCreateObs = false;
                        CreateEndObs();
                    }

                    break;

                    default:
                    // With no turn chosen, _isListen stays set and the check repeats next frame.
                    return true;
                }

                // Cleared so the turn is applied only once.
                _nodes[currIndex].type = PathNodeType.None;

                // FixPath lines the tiles up with the new end, then InitPath adds the next section
                // from the last node using the new heading.
                FixPath();
                InitPath(isCreateObs);
            }

            return true;
        }

        /// <summary>
        /// Uses the same walk as MovePlayer, but for the sphere marker and stopping one node
        /// earlier.
        /// </summary>
        public void 
        UpdatePath(float distance, bool needSpecialItem) {
            Vector3 position    = _sphere.transform.position;     // Vi tri hien tai
            Vector3 direction    = Vector3.zero;
            Vector3 endDirect;
            float length;
            int lastIndex           = _nodes.Count - 2;
            int currIndex           = _indexPath;

            while (currIndex < lastIndex) {
                currIndex++;
                endDirect       = _nodes[currIndex].position;
                direction       = (endDirect - position);
                length          = direction.magnitude;

                if (length < distance) {// Neu nhu khoang cach di chuyen lon hon vi tri 2 node tiep theo
                    position     = endDirect; // Cho vi tri do luon
                    distance -= length;  // Muc tiep theo se la tinh muc di chuyen them theo huong hien tai
                } else {  // Else muc di chuyen bay h se nho hon muc cua 2 node
                    currIndex--;
                    position += direction / length * distance;

                    break;
                }
            }

            _sphere.transform.position = position;
            _indexPath = currIndex;

            // Obstacles are added in increasing indexPath order, so removal from the front stops
            // at the first one that is no more than one node behind the marker.
            lastIndex = _obstacles.Count - 1;
            for (; lastIndex >= 0; lastIndex--) {
                if (_obstacles[0].indexPath < _indexPath - 1) {
                    Destroy(_obstacles[0].gameObject);
                    _obstacles.RemoveAt(0);
                } else {
                    break;
                }
            }

            // Create Special Item
            if (needSpecialItem) {
                // The item index lies between 15 nodes ahead of the marker and 16 before the end,
                // because the maximum is excluded. The check below keeps the index inside the
                // list.
                var idx = Random.Range( _indexPath + 15, _nodes.Count - 15 );
                if (idx > 0 && idx < _nodes.Count) {
                    position = _nodes[idx].position;
                    position.y = 0.4f;
                    _specialItem.transform.position = position;
                }

                // y = 0.4
            }
        }

        public ObstacleType 
        GetObsTypeAt(int index) {
            // Returns Normal when there are no obstacles.
            if (_obstacles.Count == 0) {
                return ObstacleType.Normal;
            }

            return _obstacles[index].type;
        }

        public Vector3
        GetPosition(int index) {
            return _nodes[index].position;
        }

        public void
        Reset(PlayerState pState) {
            // After a fall, the list is rebuilt from a left or right branch chosen at 50/50 in the
            // current frame, then a new section is built. The marker restarts at node 0.
            if (pState == PlayerState.Die) {
                _nodes.RemoveRange(0, _nodes.Count);

                int i = 0, lastCount;
                PathNode node, newNode;
                if (Random.Range(0, 100) % 2 == 0) {
                    _rotation.y -= 90;
                    if (_rotation.y < 0) {
                        _rotation.y += 360;
                    }

                    lastCount = _bg2LeftNode.Count;
                    for (; i < lastCount; i++) {
                        node = _bg2LeftNode[i];
                        newNode = new PathNode();
                        newNode.position = _matrix.MultiplyPoint3x4(node.position);
                        newNode.type = node.type;

                        _nodes.Add(newNode);
                    }
                }  else {
                    _rotation.y += 90;
                    if (_rotation.y >= 360) {
                        _rotation.y -= 360;
                    }

                    lastCount = _bg2RightNode.Count;
                    for (; i < lastCount; i++) {
                        node = _bg2RightNode[i];
                        newNode = new PathNode();
                        newNode.position = _matrix.MultiplyPoint3x4(node.position);
                        newNode.type = node.type;

                        _nodes.Add(newNode);
                    }
                }

                FixPath();
                InitPath(true);

                _indexPath = 0;
                _sphere.transform.position = _nodes[_indexPath].position;
            } else if (pState == PlayerState.DieObs) {
                // Removes the oldest stored obstacle.
                Destroy(_obstacles[0].gameObject);
                _obstacles.RemoveAt(0);
            }  else if (pState == PlayerState.DieEndObs) {
                // Hides the end obstacle below ground and reactivates tiles 1 to 3, which
                // CreateEndObs turned off.
                _obsEnd.transform.position = new Vector3(0, -5, 0);
                _turnType = PathTurnType.None;

                for (int i = 1; i < 4; i++) {
                    _paths[i].SetActive(true);
                }
            }
        }
        #endregion
        #region privatefunction
        private void
        InitPath(bool needCreateObs) {
            _isListen = false;
            // For example, 12 means twelve copies of DataBG1 followed by DataBG2, and _countdown
            // ends at 9 for MovePath.
            _countdown = Random.Range(10, 15);
            Vector3 position = Vector3.zero;

            if (_nodes.Count != 0) {
                // Values 0 to 2 map directly onto None, Left and Right.
                _turnType = (PathTurnType)(Random.Range(0, 100) % 3);
                Debug.Log(_turnType);

                position = _nodes[_nodes.Count - 1].position;
                // Keeps the 20 most recent nodes; for example, 150 nodes removes 130 and shifts
                // the marker, every obstacle and, through handler, the player by 130.
                var rmCount = _nodes.Count - 20;
                if (rmCount > 0) {
                    _nodes.RemoveRange(0, rmCount);
                    _indexPath -= rmCount;

                    foreach (Obstacle obj in _obstacles) {
                        obj.indexPath -= rmCount;
                    }
                    
                    handler(rmCount);
                }
            } else {
                _nodes.Add(new PathNode(Vector3.zero, PathNodeType.Begin));
            }

            Quaternion quater = Quaternion.Euler(_rotation);
            _matrix = Matrix4x4.TRS(position, quater, new Vector3(1, 1, 1));

            for (int i = 0; i < _countdown; i++) {
                foreach (PathNode node in _bg1Node) {
                    PathNode newNode = new PathNode();
                    newNode.position    = _matrix.MultiplyPoint3x4(node.position);
                    newNode.type        = node.type;

                    _nodes.Add(newNode);
                }

                // Each copy starts where the previous one ended, in the same heading.
                _matrix = Matrix4x4.TRS(_nodes[_nodes.Count - 1].position, quater , new Vector3(1, 1, 1));
            }

            foreach (PathNode node in _bg2Node) {
                PathNode newNode = new PathNode();
                newNode.position    = _matrix.MultiplyPoint3x4(node.position);
                newNode.type        = node.type;

                _nodes.Add(newNode);
            }

            // The node 20 from the end of the junction raises the turn warning.
            _nodes[_nodes.Count - 20].type = PathNodeType.Warning;

            _countdown -= 3;
            if (needCreateObs) {
                CreateObstacles();
            }
        }


        private void
        MovePath() {
            // Moves the oldest tile forward along the heading and puts it at the end of the list.
            // The final else covers a heading of 180.
            GameObject go   = _paths[0];
            Vector3 pos     = go.transform.position;

            if (_rotation.y == 0) {
                pos.z += _moveDistance;
            } else if(_rotation.y == 90) {
                pos.x += _moveDistance;
            } else if (_rotation.y == 270){
                pos.x -= _moveDistance;
            } else {
                pos.z -= _moveDistance;
            }

            if (_countdown > 0) {
                _paths.RemoveAt(0);
                go.transform.position = pos;
                _paths.Add(go);

                go.SetActive(true);
            } else if (_countdown == 0) {
                _bg2.transform.position = pos;
                Vector3 rot         = _bg2.transform.eulerAngles;
                rot.y               = _rotation.y;

                _bg2.transform.eulerAngles = rot;
            }
            _countdown--;
        }

        /// <summary>
        /// Destroys the start object once, then places the four tiles at the new section start.
        /// Tile 0 goes one 7.058 step behind and is hidden, tile 1 sits at the end node, and tiles
        /// 2 and 3 go one and two steps ahead.
        /// </summary>
        private void
        FixPath() {
            // Remove start object
            if (_startObject != null) {
                Destroy(_startObject);
                _startObject = null;
            }

            Vector3 pos = _nodes[_nodes.Count - 1].position;

            Vector3 rot         = _paths[0].transform.eulerAngles;
            rot.y               = _rotation.y;

            Vector3 direct      = Vector3.zero;

            if (_rotation.y == 0) {
               direct.z         += 7.058f;
            } else if (_rotation.y == 90) {
               direct.x        += 7.058f;
            } else if (_rotation.y == 270) {
               direct.x        -= 7.058f;
            } else {
               direct.z        -= 7.058f;
            }

            _paths[0].transform.eulerAngles = rot;
            _paths[0].transform.position = pos - direct;
            _paths[0].SetActive(false);

            _paths[1].transform.eulerAngles = rot;
            _paths[1].transform.position = pos;
  

            _paths[2].transform.eulerAngles = rot;
            _paths[2].transform.position = pos + direct;


            _paths[3].transform.eulerAngles = rot;
            _paths[3].transform.position = pos + direct*2;
        }

        private void
        CreateObstacles() {
            // The first obstacle sits at node 25 to 34, then one every _obsDistanceNode while
            // below Count−15. For example, Count 200, start 30 and gap 15 place obstacles at 30,
            // 45, …, 180. After a trim, the first 20 nodes are the kept old ones.
            var count   = _nodes.Count - 15;
            var start   = Random.Range(25, 35);

            while (start < count) {
                if (_isTutorial) {
                    _nodes[start - 7].type = PathNodeType.Turorial;
                }

                // rd also indexes _prefabObs, so that list needs at least six prefabs; 4 gives
                // Hole, 5 gives Roll and anything else gives Normal.
                var rd = Random.Range(0, 6);

                ObstacleType oType;
                if (rd == 4) {
                    oType = ObstacleType.Hole;
                } else if (rd == 5) {
                    oType = ObstacleType.Roll;
                } else {
                    oType = ObstacleType.Normal;
                }

                var position    = _nodes[start].position;
                var forward     = _nodes[start + 1].position - _nodes[start].position;

                Obstacle obs = new Obstacle(_prefabObs[rd], position, forward, oType);
                obs.indexPath = start;
                _obstacles.Add(obs);

                start += _obsDistanceNode;  // Increase distance between two node
            }
        }

        private void
        CreateEndObs() {
            // Returns early when there is no dead end. Otherwise it places _obsEnd at the last
            // node turned 90 degrees from the heading, hides all tiles and clears _turnType so
            // this happens once.
            if (_turnType == PathTurnType.None) { 
                return;
            }

            var pos         = _nodes[_nodes.Count - 1].position;

            Debug.Log("turnType: " + _turnType + " - pos: " + pos.ToString("F4"));

            _obsEnd.transform.position = pos;

            Vector3 rot     = _obsEnd.transform.eulerAngles;
            if (_turnType == PathTurnType.Left) {
                rot.y = _rotation.y + 90;
            } else {
                rot.y = _rotation.y + 90;
            }

            _obsEnd.transform.eulerAngles  = rot;

            foreach (GameObject go in _paths) {
                go.SetActive(false);
            }

            _turnType = PathTurnType.None;
        }

        /// <summary>
        /// Reads a text resource as '|'-separated entries, each parsed by the PathNode string
        /// constructor.
        /// </summary>
        private List<PathNode>
        LoadPathNode(string filename) {
            List<PathNode> pNode = new List<PathNode>();

            var data = Resources.Load(filename);
            var node = data.ToString().Split('|');
            foreach (string str in node) {
                pNode.Add(new PathNode(str));
            }

            return pNode;
        }
        #endregion

        private enum PathTurnType : byte {
            None = 0,
            Left = 1,
            Right = 2
        }
    }
}
