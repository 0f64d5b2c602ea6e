/*
 * Shows shield stages by activating every GameObject in ShieldLevels up to CurrentShieldLevel and
 * deactivating the rest. Start caches the stage count and collider, then draws the starting level.
 * LevelUp and LevelDown keep the level between 0 and count-1. LevelDown at 0 instead asks the
 * owner's ShieldStation to remove the shield, so SetOwner must run first.
 */
using UnityEngine;
using Evdarel;

public class CoopShield : MonoBehaviour {
    public GameObject[] ShieldLevels;
    public int CurrentShieldLevel;

    private int maxShieldLevel = 0;
    private PlayerCoopView owner;
    public Collider Col {get;private set;}

    public PlayerCoopView Owner {
        get {
            return owner;
        }
    }

    public bool IsFinished {
        get {
            // With 3 stages this is true once the level reaches 2. Before Start runs, the count is
            // 0, so the check compares against -1.
            return CurrentShieldLevel >= (maxShieldLevel-1);
        }
    }

    public void SetOwner(PlayerCoopView _owner) {
        owner = _owner;
    }

    void Start() {
        maxShieldLevel = this.ShieldLevels.Length;
        Col = this.GetComponent<Collider>();
        updateShield();
    }

    public void LevelUp() {
        if(this.CurrentShieldLevel < (this.maxShieldLevel-1)) {
            this.CurrentShieldLevel++;
            updateShield();
        }
    }

    public void LevelDown() {
        if(this.CurrentShieldLevel > 0) {
            this.CurrentShieldLevel--;
            updateShield();
        }else {
            ShieldStation s = this.owner.ShieldStation as ShieldStation;
            s.RemoveShield( this );
        }
    }

    void updateShield() {
        // Example: with 4 stages and level 1, stages 0 and 1 are shown and stages 2 and 3 are
        // hidden.
        for( int i = 0; i <= this.CurrentShieldLevel; i++ ){
            this.ShieldLevels[i].SetActive( true );
        }
        for( int i = this.CurrentShieldLevel+1; i < this.maxShieldLevel; i++ ){
            this.ShieldLevels[i].SetActive( false );
        }
    }
}
