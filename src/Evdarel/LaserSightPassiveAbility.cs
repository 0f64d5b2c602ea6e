/*
 * Draws a two-point line from the owner's turret along its aim direction, cut short where a
 * raycast hits something closer than the weapon range. Setup parents a new GameObject to the
 * turret, adds and styles a LineRenderer, and reads the range from the active weapon's shot
 * script, falling back to 60. Game-state changes show the line only in LEVEL and PAUSE, and each
 * update redraws it while in LEVEL; both rebuild the line first if it is missing. Dummy owners get
 * no registration and no line.
 */
using System;
using Evdarel;
using UnityEngine;

namespace Evdarel
{
	public class LaserSightPassiveAbility : PassiveAbility
	{
		private float linerange;
		private GameObject lineParent;
		private LineRenderer lineRenderer;

		public LaserSightPassiveAbility()
		{
		}

		public override void SetupAbility(IPlayerPlane owner)
		{
			base.SetupAbility(owner);

			// Returns after the base setup, so a dummy owner is not registered for updates or
			// game-state events and no line is built.
			if (CheckForDummy()) return;

			RegisterUpdate();
			RegisterGameState();
			SetupLineRenderer();
		}

		public override void Teardown()
		{
			// Destroying the parent object also removes the LineRenderer attached to it.
			UnityEngine.Object.Destroy(lineParent);
			base.Teardown();
		}

		private void SetupLineRenderer()
		{
			lineParent = new GameObject();
			lineParent.transform.SetParent(owner.myTransform.gameObject.GetComponent<PlaneCustomizationManager>().MyTurret.transform);

			lineParent.transform.localPosition = Vector3.zero;
			lineParent.transform.localRotation = Quaternion.identity;

			lineRenderer = lineParent.AddComponent<LineRenderer>();

			lineRenderer.useWorldSpace = true;
			lineRenderer.receiveShadows = false;
			lineRenderer.sharedMaterial = MaterialProvider.Instance.LaserSightMaterial;

			//for blurry lines
			lineRenderer.startColor = Color.cyan;
			lineRenderer.endColor = new Color(0, 0, 1, 0);
			lineRenderer.endWidth = lineRenderer.startWidth = 0.2f;
			lineRenderer.positionCount = 2;

			//dirty way ahead
			var playerView = owner as PlayerView;

			if (playerView.Weapon != null)
			{
				var wView = playerView.Weapon;

				// The alternate weapon's range is used when it is the active one, but this branch
				// is only reached when a primary weapon is set.
				if (playerView.UsingAlternateWeapon)
					wView = playerView.WeaponAlternate;

				try
				{
					var shotScript = wView.GetShotScript();
					linerange = shotScript.Range();
				}
				catch (UnassignedReferenceException)
				{
					// Range of 60 when the shot script reference is unassigned, the same default
					// used when there is no weapon.
					linerange = 60;
				}
			}
			else
				linerange = 60;
		}

		public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
		{
			if (lineRenderer == null)
				SetupAbility(owner);

			var disable = false;

			// Any state other than LEVEL or PAUSE hides the line; enabled is only written when its
			// value would change.
			if (e.Value != GameModel.State.LEVEL && e.Value != GameModel.State.PAUSE)
				disable = true;

			if (!disable)
			{
				if (!lineRenderer.enabled)
					lineRenderer.enabled = true;
			}
			else
			{
				if (lineRenderer.enabled)
					lineRenderer.enabled = false;
			}
		}

		public override void OnUpdate()
		{
			// Outside LEVEL the line keeps its last positions and nothing is redrawn.
			if (GameView.Instance.CurrentState != GameModel.State.LEVEL)
				return;

			var currentRange = linerange;

			if (lineParent == null || lineRenderer == null)
				SetupAbility(owner);

			//to make a laser stop when it hits something
			if (Physics.Raycast(lineRenderer.transform.position, owner.AimDir, out RaycastHit hit))
			{
				// Only hits nearer than the range shorten the line; farther hits leave
				// currentRange at full range and the colours as they were.
				if (hit.collider && hit.distance < linerange)
				{
					currentRange = hit.distance;

					lineRenderer.startColor = Color.cyan;
					// End alpha fades with hit distance: with range 60 and a hit at 15, alpha is 1
					// - 15/60 = 0.75.
					lineRenderer.endColor = new Color(0, 0, 1, 1 - 1 / linerange * currentRange);
				}
			}

			lineRenderer.SetPosition(0, lineRenderer.transform.position);
			// The aim direction is normalized, so the drawn length equals currentRange.
			lineRenderer.SetPosition(1, lineRenderer.transform.position + owner.AimDir.normalized * currentRange);
		}
	}
}
