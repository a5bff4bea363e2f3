using UnityEngine;

public class StrategyGridSelector : StrategyFSMBase
{
    private const float pointTimer_ = 0.1f;
    private const float conflictTimer_ = 0.3f;

    private StrategyBuildingIconPicker picker_;

    private StrategyBuildingIcon lastSelectBuilding_;
    private StrategyBuildingIcon selectBuilding_;

    private StrategyBuildingIcon pointingBuilding_;
    private StrategyBuildingIcon lastPointingBuilding_;

    private StrategyBuildingIcon conflictBuilding_;
    private StrategyBuildingIcon lastConflictBuilding_;

    private StrategyCommandSelector commandState_;

    /// <summary>
    /// Builds the ray picker from the Camera component on the strategy's map camera, then starts
    /// the state machine in idle.
    /// </summary>
    public StrategyGridSelector(Strategy stragegy) : base(stragegy)
    {
        picker_ = new StrategyBuildingIconPicker();
        picker_.setup(stragegy.mapCamera_.GetComponent<Camera>());

        transition(new State(idle));
    }

    private static readonly Color originColor_ = Color.white;
    private static readonly Color pointingColor_ = new Color(1.5f, 1.5f, 1.5f, 1.0f);
    private static readonly Color conflictColor_ = new Color(1.0f, 1.0f, 1.0f, 0.3f);

    /// <summary>
    /// Runs once per idle tick: it saves the previous selection, then either opens the command menu
    /// or refreshes the pointed-at building.
    /// </summary>
    private void onPickupAndSelection()
    {
        lastSelectBuilding_ = selectBuilding_;

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 selectPosition = strategy_.map_.iconField_.CurrentSelectPosition;
            Vector2 playerPosition = strategy_.map_.PlayerPosition;
            // Only x and y are compared, so a click at (3, 5, z) matches a player at (3, 5)
            // whatever z is.
            if (selectPosition.x == playerPosition.x && selectPosition.y == playerPosition.y)
            {
                transition(new State(onMenuWait));
                // Returning here skips the picking below on the frame that enters the menu state.
                return;
            }
        }
        // While a building is selected, the pointing and conflict fields keep their last values.
        if (null != selectBuilding_) { return; }

        Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        // The hits are computed once and shared by the far and near picks.
        RaycastHit[] hits = picker_.calcRayCast(mousePos);

        //pointing
        StrategyBuildingIcon farPickupBuilding = picker_.pickFar(mousePos, hits);

        // The previous pointed building is kept so the next state can be compared with the last
        // one.
        lastPointingBuilding_ = pointingBuilding_;
        pointingBuilding_ = farPickupBuilding;

        //conflict
        StrategyBuildingIcon nearPickupBuilding = picker_.pickNear(mousePos, hits);

        lastConflictBuilding_ = conflictBuilding_;

        conflictBuilding_ = null;
    }

    private int idle(int signal)
    {
        switch (signal)
        {
        case FSMBase.Signal.Enter:
            break;
        case FSMBase.Signal.Execute:
            onPickupAndSelection();
            break;
        case FSMBase.Signal.Exit:
            break;
        }
        return 0;
    }

    /// <summary>
    /// The command selector lives only while this state is active; its exit callback sends the
    /// machine back to idle.
    /// </summary>
    private int onMenuWait(int signal)
    {
        switch (signal)
        {
        case FSMBase.Signal.Enter:
            {
                commandState_ = new StrategyCommandSelector(strategy_, string.Empty);
                commandState_.registerExitCallback(() => { transition(new State(idle)); });
            }
            break;

        case FSMBase.Signal.Execute:
            {
                commandState_.update();
            }
            break;

        case FSMBase.Signal.Exit:
            {
                // Dropping the reference means the next Enter always creates a new selector.
                commandState_ = null;
            }
            break;
        }

        return 0;
    }
}
