/*
 * Holds the track's data types. Obstacle instantiates a prefab named "obs" at a path node, faces
 * it along the path while keeping the prefab's X and Z tilt, and adds a BoxCollider shaped by its
 * type. PathNode is a position plus a node type, built directly or parsed from text. PathObject
 * pairs a model with a list of points.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

namespace GamePlay {
public class Obstacle {
    private GameObject _gameObject;
    private ObstacleType _type;

    private int _indexPath;

    public Obstacle(GameObject prefab, Vector3 position, Vector3 forward, ObstacleType type) {
        _gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
        // GameController matches this name to detect a hit.
        _gameObject.name = "obs";

        // Bac lai thong so boi vi khi setup forward no set lai cua quay
        var rX = prefab.transform.eulerAngles.x;
        var rZ = prefab.transform.eulerAngles.z;

        _gameObject.transform.position = position;
        _gameObject.transform.forward = forward;

        var rot = _gameObject.transform.eulerAngles;
        rot.x = rX;
        rot.z = rZ;
        _gameObject.transform.eulerAngles = rot;

        var col = _gameObject.AddComponent<BoxCollider>();

        // Collider sizes and centres are in local units. Hole reduces depth to 1 and moves the
        // centre 0.65 forward, and Roll reduces height to 1 and moves the centre 0.65 down.
        if (type == ObstacleType.Hole) {
            var size = col.size;
            size.z = 1;
            col.size = size;

            size = col.center;
            size.z = 0.65f;
            col.center = size;
        } else if (type == ObstacleType.Roll) {
            var size = col.size;
            size.y = 1;
            col.size = size;

            size = col.center;
            size.y = -0.65f;
            col.center = size;
        }

        _type = type;
    }

    #region property
    public GameObject gameObject {
        get {
            return _gameObject; 
        }

        set {
            _gameObject = value;
        }
    }

    public ObstacleType type {
        get {
            return _type;
        }

        set {
            _type = value;
        }
    }

    public int indexPath { 
        get {
            return _indexPath;
        }

        set {
            _indexPath = value;
        }
    }
    #endregion
}

public class PathNode {
    private Vector3     _position;
    private PathNodeType       _type;

    public PathNode() {
    }

    public PathNode(Vector3 pos, PathNodeType t) {
        _position   = pos;
        _type       = t;
    }

    /// <summary>
    /// Expects "x,y,z;type", for example "1.5,0,3;2" gives position (1.5, 0, 3) and type value 2.
    /// The floats are parsed with invariant culture.
    /// </summary>
    public PathNode(string data) {
        var split = data.Split(';');
        var temp = split[0].Split(',');

        _position   = new Vector3(float.Parse(temp[0], CultureInfo.InvariantCulture), float.Parse(temp[1], CultureInfo.InvariantCulture), float.Parse(temp[2], CultureInfo.InvariantCulture));
        _type       = (PathNodeType)int.Parse(split[1]);
    }

    #region property
    public Vector3 position {
        get {
            return _position; 
        }

        set {
            _position = value;
        }
    }

    public PathNodeType type {
        get {
            return _type;
        }

        set {
            _type = value;
        }
    }
    #endregion
}

public class PathObject {
    private GameObject      _model;
    private List<Vector3>   _path;

    public PathObject(GameObject prefab, List<Vector3> npath, Matrix4x4 m, bool isTurn) {

    }

    #region property
    public GameObject model {
        get {
            return _model; 
        }

        set {
            _model = value;
        }
    }

    public List<Vector3> path {
        get {
            return _path;
        }

        set {
            _path = value;
        }
    }
    #endregion
}
}
