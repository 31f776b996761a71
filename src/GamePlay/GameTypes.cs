namespace GamePlay {
    public enum GameState {
        Countdown,
        Play,
        End
    }

    /// <summary>
    /// Die and every state after it count as dead; the names make the clip names "stick_Run" and
    /// so on.
    /// </summary>
    public enum PlayerState {
        Start,
        Run,
        Jump,
        Grovel,
        Roll,
        Die,
        DieObs,
        DieEndObs
    }

    public enum PlayerMove {
        None,
        Left,
        Right
    }

    public enum ObstacleType {
        Normal,
        Hole,
        Roll
    }

    /// <summary>
    /// The numbers are the types written in the path data files.
    /// </summary>
    public enum PathNodeType {
        None = 0,
        NeedNew = 1,
        ListenEvent = 2,
        Warning = 3,
        Turorial = 4,
        End = 5,
        Begin = 6
    }

    public delegate void PathRemoveTowerDelegate(int numberOfNode);
}
