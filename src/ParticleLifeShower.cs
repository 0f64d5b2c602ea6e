/*
 * Starts every damage effect off and turns them on in order as the damage percentage rises.
 */
using UnityEngine;

public class ParticleLifeShower : MonoBehaviour
{
public GameObject [] damageParticleSystems;
public int stages = 5;


	void Start(){
		for(int i=0; i<damageParticleSystems.Length; i++){
			damageParticleSystems[i].SetActive(false);
		}
	}

	public void UpdateParticleSystems(float damagePercentage)
	{
		for(int i=1; i<(damageParticleSystems.Length + 1); i++)
		{
			// Thresholds split 100 into Length + 1 parts. With 4 systems they are 20, 40, 60 and
			// 80, so above 80 all four are on.
			if(damagePercentage > (100f / (damageParticleSystems.Length + 1)) * i){
				damageParticleSystems[i-1].SetActive(true);
			}else{
				damageParticleSystems[i-1].SetActive(false);
			}
		}
	}
	
}
