/*
 * Releases walkers from one building toward another on a repeating schedule. setup builds ten
 * release times spaced spawnTime apart, starting at a random offset within the first 20% of
 * spawnTime. Update adds frame time and asks the manager for one walker each time a release time
 * passes. Before setup, numReleases_ is 0 and Update does nothing.
 */
using UnityEngine;

public class StrategyPeopleOutflux : MonoBehaviour
{
	private const float minDeltaBetweenReleases_ = 0.5f;
	private const float maxDeltaBetweenReleases_ = 1.0f;
	private const float totalOutfluxTime_ = 1.0f;

	
	private StrategyPeopleManager		manager_;
	
	private float nextReleaseCount_;
	private float[] releaseTimes_;
	private int numReleases_;
	private int upcomingRelease_;
	
	private StrategyBuildingIcon exitBuilding_;
	private StrategyBuildingIcon enterBuilding_;
	private string team_;
	
	private float walkSpeed_;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if ( upcomingRelease_ < numReleases_ - 1) {
			nextReleaseCount_ += Time.deltaTime;
			if ( nextReleaseCount_ >= releaseTimes_[ upcomingRelease_ ] ) {
				upcomingRelease_++;
				// Reaching slot 9 resets the cycle instead of spawning, so each cycle releases 8
				// walkers. With spawnTime 4 and a start of 0.5, walkers appear at 0.5, 4.5, …
				// 28.5, and the cycle restarts at 32.5.
				if( upcomingRelease_ == numReleases_ - 1 ) {
					upcomingRelease_ = 0;
					nextReleaseCount_ = 0;
				} else {
					manager_.createPeople(exitBuilding_,enterBuilding_, team_, walkSpeed_);
				}
			}
		} else {
		}
	}
	
	public void setup(StrategyBuildingIcon exitBuilding, StrategyBuildingIcon enterBuilding,float spawnTime,float walkSpeed ,StrategyPeopleManager manager , string team ) {
		exitBuilding_ = exitBuilding;
		enterBuilding_ = enterBuilding;
		manager_ = manager;
		numReleases_ = 10;
		walkSpeed_ = walkSpeed;
		team_ = team;
		
		releaseTimes_ = new float[numReleases_];
		
		float t = Random.Range(0, spawnTime*0.2f);
		for( uint i = 0; i < numReleases_; ++i ) {
			releaseTimes_[i] = t;
			t += spawnTime;
		}
	}
}
