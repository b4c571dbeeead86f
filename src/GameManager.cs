/// <summary>
/// Lazily created plain-class singleton that holds the global game state, the pause flag and a
/// counter of things that block player interaction. Setting GamePaused moves the state to Paused
/// and freezes time, or restores the earlier state and normal time. It raises OnGamePaused on every
/// assignment, but OnGameStateChange only when the state actually changed.
/// </summary>
public class GameManager {
  private GameManager() { }

  private static GameManager instance;
  public static GameManager Instance {
    get { return instance ?? (instance = new GameManager()); }
  }

  public delegate void GamePause(bool pause);
  public static event GamePause OnGamePaused;
  private bool _gamePaused;
  private State _stateBeforePause;
  /// <summary>
  /// Pausing during a Cutscene stores Cutscene, and unpausing restores it; unpausing from any state
  /// other than Paused sets Running.
  /// </summary>
  public bool GamePaused {
    set {
      _gamePaused = value;
      State before = GameState;
      if (_gamePaused) {
        PlayerOccupied = true;
        _stateBeforePause = before;
        GameState = State.Paused;
        UnityEngine.Time.timeScale = 0.0f;
      } else {
        PlayerOccupied = false;
        GameState = (before == State.Paused) ? _stateBeforePause : State.Running;
        UnityEngine.Time.timeScale = 1.0f;
      }

      if (OnGamePaused != null) {
        OnGamePaused(value);
      }
      if (GameState != before && OnGameStateChange != null) {
        OnGameStateChange(GameState);
      }

    }
    get => _gamePaused;
  }

  public delegate void GameStateChange(State entering);
  public static event GameStateChange OnGameStateChange;
  public State GameState = State.Running;
  public enum State {
    Running,
    Paused,
    Cutscene,
    Constrained,
    Suspended
  }

  // Integer being the amount of things that locks out player from interacting
  private int _playerOccupied = 0;
  /// <summary>
  /// Each true adds one and each false removes one, clamped to 0..10, so two trues and one false
  /// leave 1 and the player is still occupied.
  /// </summary>
  public bool PlayerOccupied {
    get => _playerOccupied > 0;
    set => _playerOccupied = UnityEngine.Mathf.Clamp(_playerOccupied + ((!value) ? -1 : 1), 0, 10);
  }
}
