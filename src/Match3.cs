/*
 * Part of the Match3 board component that turns special-candy blasts into board changes and visual
 * effects. RowBlast and SquareBlast mark candies for destruction, set per-cell death delays,
 * record whether chocolate or a special candy was hit, and push the next settle time forward
 * through SetNextMoveToAt. SetNextMoveToAt and AnimPause share nextMoveToAt, nextArrayCheck and
 * nextCascadeStep, which only ever move later, so pending candy animations wait for the blast. The
 * FX methods spawn flame-jet prefabs whose travel and wobble times come from cell distance divided
 * by stripeSpeed or stripeSpeed2, and their visible work is skipped when isBot is set.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public partial class Match3 : MonoBehaviour
{

	/// <summary>
	/// For triggering horizontal strike colours (with jelly support)
	/// </summary>
	/// <param name="pos">Blast Position.</param>

	void RowBlastFX(Int2 pos)
	{
		// Only visuals follow, so a bot board loses nothing by returning here.
		if ( isBot ) {
			return;
		}

		Vector3 offset = new Vector3( 0f, 0f, -.05f);
		// fx1 is later sent to the left stopper and fx2 to the right one; the z rotations of 270
		// and 90 set the jets' facing.
		GameObject fx1 = (GameObject)UnityEngine.Object.Instantiate( flameJet, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 270f ) );
		GameObject fx2 = (GameObject)UnityEngine.Object.Instantiate( flameJet, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 90f ) );

		// forwardStopper is assigned before the blocker test, so it ends on the blocking cell
		// itself, or on nX-1 when nothing blocks.
		int forwardStopper = pos.x;
		for ( int i=pos.x+1; i<nX; i++ ) {
			Int2 p = new Int2( i, pos.y );
			forwardStopper = i;
			if ( IsValidIndex( p ) && CanStopStripes( p ) ) {
				Int2 p2 = new Int2( forwardStopper, pos.y );
				Vector3 destination = IndexToWorld( p2 );
				destination.x += 0.05f;
				GameObject fx_hit = (GameObject)UnityEngine.Object.Instantiate( flameJetHit, destination + offset, Quaternion.Euler( 0f, 0f, 0f ) );
				// The hit puff waits until the jet arrives. Example: pos.x 2 and a blocker at 5
				// give a delay of (5-1-2)/stripeSpeed = 2/stripeSpeed.
				fx_hit.GetComponent<ParticleSystem>().startDelay = ( forwardStopper - 1 - pos.x ) * 1f / stripeSpeed;
				fx_hit.GetComponent<ParticleSystem>().Play();
				break;
			}
		}

		// backwardStopper is updated after the blocker test, so it ends on the last open cell
		// beside the blocker, or on 0. Example: pos.x 5 and a blocker at 2 leave it at 3, with a
		// delay of (5-3)/stripeSpeed.
		int backwardStopper = pos.x;
		for ( int i=pos.x-1; i>-1; i-- ) {
			Int2 p = new Int2( i, pos.y );
			if ( IsValidIndex( p ) && CanStopStripes( p ) ) {
				Int2 p2 = new Int2( backwardStopper, pos.y );
				Vector3 destination = IndexToWorld( p2 );
				destination.x -= 0.05f;
				GameObject fx_hit = (GameObject)UnityEngine.Object.Instantiate( flameJetHit, destination + offset, Quaternion.Euler( 0f, 0f, 0f ) );
				fx_hit.GetComponent<ParticleSystem>().startDelay = ( pos.x - backwardStopper ) * 1f / stripeSpeed;
				fx_hit.GetComponent<ParticleSystem>().Play();
				break;
			}
			backwardStopper = i;
		}

		// The jets are aimed at the stopper cells, nudged 0.05 outward so they visibly reach the
		// edge of the cell.
		Int2 stopper1 = new Int2( backwardStopper, pos.y );
		Int2 stopper2 = new Int2( forwardStopper, pos.y );
		Vector3 stopper1_pos = IndexToWorld( stopper1 );
		Vector3 stopper2_pos = IndexToWorld( stopper2 );

		stopper1_pos.x -= 0.05f;
		stopper2_pos.x += 0.05f;

		// These use the same formulas as the hit delays above, so each jet lands just as its hit
		// effect starts.
		float time1 = ( pos.x - backwardStopper ) * 1f / stripeSpeed;
		float time2 = ( forwardStopper - 1 - pos.x ) * 1f / stripeSpeed;

		fx1.GetComponent<PolyTrailMoveTo>().duration = time1;
		fx2.GetComponent<PolyTrailMoveTo>().duration = time2;
		fx1.GetComponent<PolyTrailMoveTo>().SetTarget( stopper1_pos, Time.time );
		fx2.GetComponent<PolyTrailMoveTo>().SetTarget( stopper2_pos, Time.time );

		fx1.GetComponent<PolyTrailMoveTo>().ignoreY = true;
		fx2.GetComponent<PolyTrailMoveTo>().ignoreY = true;

		// The two jets wobble with opposite y amplitudes, so the trails separate as they travel.
		fx1.GetComponent<SineTranslate>().duration = time1;
		fx1.GetComponent<SineTranslate>().amplitude = new Vector3( 0f, -0.03f, 0f );
		fx1.GetComponent<SineTranslate>().Play();

		fx2.GetComponent<SineTranslate>().duration = time2;
		fx2.GetComponent<SineTranslate>().amplitude = new Vector3( 0f, 0.03f, 0f );
		fx2.GetComponent<SineTranslate>().Play();
	}



	/// <summary>
	/// For triggering a row bomb w/extra strikes colour
	/// </summary>
	/// <param name="pos">Blast Position.</param>

	void RowBlastFX2( Int2 pos ) {
		// Sends four jets from pos to the board edges along its row and column. Blockers are
		// ignored, and two more staggered waves are scheduled.
		if ( isBot ) {
			return;
		}
		// The end cells are the first and last cells of the row and column through pos.
		Int2 lEnd = new Int2( 0, pos.y );
		Int2 rEnd = new Int2( nX - 1, pos.y );
		Int2 uEnd = new Int2( pos.x, 0 );
		Int2 dEnd = new Int2( pos.x, nY - 1 );

		Vector3 lEnd_pos = IndexToWorld( lEnd );
		Vector3 rEnd_pos = IndexToWorld( rEnd );
		Vector3 uEnd_pos = IndexToWorld( uEnd );
		Vector3 dEnd_pos = IndexToWorld( dEnd );

		// Each target sits 0.1 past the centre of its edge cell.
		lEnd_pos.x -= 0.1f;
		rEnd_pos.x += 0.1f;
		uEnd_pos.y -= 0.1f;
		dEnd_pos.y += 0.1f;
		
		// Sine frequencies are scaled by this ratio so the wobble keeps pace with the faster or
		// slower stripe. Example: stripeSpeed2 twice stripeSpeed turns 40 into 80.
		float speedRatio = stripeSpeed2 / stripeSpeed;
		// Travel time is the cell count divided by stripeSpeed2. Example: pos (3,2) on an 8x9
		// board gives 3, 4, 2 and 6 cells for left, right, up and down.
		float time_l = ( pos.x - 0 ) / stripeSpeed2;
		float time_r = ( nX - 1 - pos.x ) / stripeSpeed2;
		float time_u = ( pos.y - 0 ) / stripeSpeed2;
		float time_d = ( nY - 1 - pos.y ) / stripeSpeed2;

		Vector3 offset = new Vector3( 0f, 0f, -0.05f);
		GameObject fx1 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		GameObject fx2 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		GameObject fx3 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		GameObject fx4 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );

		fx1.GetComponent<PolyTrailMoveTo>().SetTarget( lEnd_pos, Time.time );
		fx1.GetComponent<PolyTrailMoveTo>().ignoreY = true;
		fx1.GetComponent<PolyTrailMoveTo>().duration = time_l;
		fx1.GetComponent<SineTranslate>().duration = time_l;
		fx1.GetComponent<SineTranslate>().amplitude = new Vector3( 0f, -0.03f, 0f );
		fx1.GetComponent<SineTranslate>().frequency = new Vector3( 0f, 40f * speedRatio, 0f );
		fx1.GetComponent<SineTranslate>().Play();

		fx2.GetComponent<PolyTrailMoveTo>().SetTarget( rEnd_pos, Time.time );
		fx2.GetComponent<PolyTrailMoveTo>().ignoreY = true;
		fx2.GetComponent<PolyTrailMoveTo>().duration = time_r;
		fx2.GetComponent<SineTranslate>().duration = time_r;
		fx2.GetComponent<SineTranslate>().amplitude = new Vector3( 0f, 0.15f, 0f );
		fx2.GetComponent<SineTranslate>().frequency = new Vector3( 0f, 30f * speedRatio, 0f );
		fx2.GetComponent<SineTranslate>().Play();

		fx3.GetComponent<PolyTrailMoveTo>().SetTarget( uEnd_pos, Time.time );
		fx3.GetComponent<PolyTrailMoveTo>().ignoreX = true;
		fx3.GetComponent<PolyTrailMoveTo>().duration = time_u;
		fx3.GetComponent<SineTranslate>().duration = time_u;
		fx3.GetComponent<SineTranslate>().amplitude = new Vector3( -0.15f, 0f, 0f );
		fx3.GetComponent<SineTranslate>().frequency = new Vector3( 20f * speedRatio, 0f, 0f );
		fx3.GetComponent<SineTranslate>().Play();

		fx4.GetComponent<PolyTrailMoveTo>().SetTarget( dEnd_pos, Time.time );
		fx4.GetComponent<PolyTrailMoveTo>().ignoreX = true;
		fx4.GetComponent<PolyTrailMoveTo>().duration = time_d;
		fx4.GetComponent<SineTranslate>().duration = time_d;
		fx4.GetComponent<SineTranslate>().amplitude = new Vector3( -0.15f, 0f, 0f );
		fx4.GetComponent<SineTranslate>().frequency = new Vector3( 30f * speedRatio, 0f, 0f );
		fx4.GetComponent<SineTranslate>().Play();

		// Stagger the other two wavesets
		rowBlast2Pos = new Int2( pos.x, pos.y );
		// Invoke by name cannot pass arguments, so the follow-up waves read rowBlast2Pos when they
		// run 0.1 s and 0.2 s later. Whatever value the field holds at that moment is used.
		this.Invoke( "RowBlastFX2_2", 0.1f );
		this.Invoke( "RowBlastFX2_3", 0.2f );
	}

	/// <summary>
	/// This is the second wave. It has the same targets and timings as the first, with different
	/// amplitudes and frequencies so the three waves interleave. It has no isBot check of its own.
	/// </summary>
	void RowBlastFX2_2() {
		Int2 pos = rowBlast2Pos;
		Int2 lEnd = new Int2( 0, pos.y );
		Int2 rEnd = new Int2( nX - 1, pos.y );
		Int2 uEnd = new Int2( pos.x, 0 );
		Int2 dEnd = new Int2( pos.x, nY - 1 );
		
		Vector3 lEnd_pos = IndexToWorld( lEnd );
		Vector3 rEnd_pos = IndexToWorld( rEnd );
		Vector3 uEnd_pos = IndexToWorld( uEnd );
		Vector3 dEnd_pos = IndexToWorld( dEnd );
		
		lEnd_pos.x -= 0.1f;
		rEnd_pos.x += 0.1f;
		uEnd_pos.y -= 0.1f;
		dEnd_pos.y += 0.1f;
		
		float speedRatio = stripeSpeed2 / stripeSpeed;
		float time_l = ( pos.x - 0 ) / stripeSpeed2;
		float time_r = ( nX - 1 - pos.x ) / stripeSpeed2;
		float time_u = ( pos.y - 0 ) / stripeSpeed2;
		float time_d = ( nY - 1 - pos.y ) / stripeSpeed2;
		
		Vector3 offset = new Vector3( 0f, 0f, -0.05f);
		GameObject fx1 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		GameObject fx2 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		GameObject fx3 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		GameObject fx4 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		
		fx1.GetComponent<PolyTrailMoveTo>().SetTarget( lEnd_pos, Time.time );
		fx1.GetComponent<PolyTrailMoveTo>().ignoreY = true;
		fx1.GetComponent<PolyTrailMoveTo>().duration = time_l;
		fx1.GetComponent<SineTranslate>().duration = time_l;
		// Swap the amplitude
		fx1.GetComponent<SineTranslate>().amplitude = new Vector3( 0f, 0.15f, 0f );
		fx1.GetComponent<SineTranslate>().frequency = new Vector3( 0f, 20f * speedRatio, 0f );
		fx1.GetComponent<SineTranslate>().Play();
		
		fx2.GetComponent<PolyTrailMoveTo>().SetTarget( rEnd_pos, Time.time );
		fx2.GetComponent<PolyTrailMoveTo>().ignoreY = true;
		fx2.GetComponent<PolyTrailMoveTo>().duration = time_r;
		fx2.GetComponent<SineTranslate>().duration = time_r;
		// Swap the amplitude
		fx2.GetComponent<SineTranslate>().amplitude = new Vector3( 0f, -0.15f, 0f );
		fx2.GetComponent<SineTranslate>().frequency = new Vector3( 0f, 20f * speedRatio, 0f );
		fx2.GetComponent<SineTranslate>().Play();
		
		fx3.GetComponent<PolyTrailMoveTo>().SetTarget( uEnd_pos, Time.time );
		fx3.GetComponent<PolyTrailMoveTo>().ignoreX = true;
		fx3.GetComponent<PolyTrailMoveTo>().duration = time_u;
		fx3.GetComponent<SineTranslate>().duration = time_u;
		// Swap the amplitude
		fx3.GetComponent<SineTranslate>().amplitude = new Vector3( 0.03f, 0f, 0f );
		fx3.GetComponent<SineTranslate>().frequency = new Vector3( 40f * speedRatio, 0f, 0f );
		fx3.GetComponent<SineTranslate>().Play();
		
		fx4.GetComponent<PolyTrailMoveTo>().SetTarget( dEnd_pos, Time.time );
		fx4.GetComponent<PolyTrailMoveTo>().ignoreX = true;
		fx4.GetComponent<PolyTrailMoveTo>().duration = time_d;
		fx4.GetComponent<SineTranslate>().duration = time_d;
		// Swap the amplitude
		fx4.GetComponent<SineTranslate>().amplitude = new Vector3( -0.03f, 0f, 0f );
		fx4.GetComponent<SineTranslate>().frequency = new Vector3( 40f * speedRatio, 0f, 0f );
		fx4.GetComponent<SineTranslate>().Play();
	}


	/// <summary>
	/// This is the third wave, built the same way with yet another set of amplitudes and
	/// frequencies.
	/// </summary>
	void RowBlastFX2_3() {
		Int2 pos = rowBlast2Pos;
		Int2 lEnd = new Int2( 0, pos.y );
		Int2 rEnd = new Int2( nX - 1, pos.y );
		Int2 uEnd = new Int2( pos.x, 0 );
		Int2 dEnd = new Int2( pos.x, nY - 1 );
		
		Vector3 lEnd_pos = IndexToWorld( lEnd );
		Vector3 rEnd_pos = IndexToWorld( rEnd );
		Vector3 uEnd_pos = IndexToWorld( uEnd );
		Vector3 dEnd_pos = IndexToWorld( dEnd );
		
		lEnd_pos.x -= 0.1f;
		rEnd_pos.x += 0.1f;
		uEnd_pos.y -= 0.1f;
		dEnd_pos.y += 0.1f;
		
		float speedRatio = stripeSpeed2 / stripeSpeed;
		float time_l = ( pos.x - 0 ) / stripeSpeed2;
		float time_r = ( nX - 1 - pos.x ) / stripeSpeed2;
		float time_u = ( pos.y - 0 ) / stripeSpeed2;
		float time_d = ( nY - 1 - pos.y ) / stripeSpeed2;
		
		Vector3 offset = new Vector3( 0f, 0f, -0.05f);
		GameObject fx1 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		GameObject fx2 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		GameObject fx3 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		GameObject fx4 = (GameObject)UnityEngine.Object.Instantiate( flameJet2, IndexToWorld( pos ) + offset, Quaternion.Euler( 0f, 0f, 0f ) );
		
		fx1.GetComponent<PolyTrailMoveTo>().SetTarget( lEnd_pos, Time.time );
		fx1.GetComponent<PolyTrailMoveTo>().ignoreY = true;
		fx1.GetComponent<PolyTrailMoveTo>().duration = time_l;
		fx1.GetComponent<SineTranslate>().duration = time_l;
		fx1.GetComponent<SineTranslate>().amplitude = new Vector3( 0f, -0.15f, 0f );
		fx1.GetComponent<SineTranslate>().frequency = new Vector3( 0f, 30f * speedRatio, 0f );
		fx1.GetComponent<SineTranslate>().Play();
		
		fx2.GetComponent<PolyTrailMoveTo>().SetTarget( rEnd_pos, Time.time );
		fx2.GetComponent<PolyTrailMoveTo>().ignoreY = true;
		fx2.GetComponent<PolyTrailMoveTo>().duration = time_r;
		fx2.GetComponent<SineTranslate>().duration = time_r;
		fx2.GetComponent<SineTranslate>().amplitude = new Vector3( 0f, 0.03f, 0f );
		fx2.GetComponent<SineTranslate>().frequency = new Vector3( 0f, 40f * speedRatio, 0f );
		fx2.GetComponent<SineTranslate>().Play();
		
		fx3.GetComponent<PolyTrailMoveTo>().SetTarget( uEnd_pos, Time.time );
		fx3.GetComponent<PolyTrailMoveTo>().ignoreX = true;
		fx3.GetComponent<PolyTrailMoveTo>().duration = time_u;
		fx3.GetComponent<SineTranslate>().duration = time_u;
		fx3.GetComponent<SineTranslate>().amplitude = new Vector3( 0.15f, 0f, 0f );
		fx3.GetComponent<SineTranslate>().frequency = new Vector3( 30f * speedRatio, 0f, 0f );
		fx3.GetComponent<SineTranslate>().Play();
		
		fx4.GetComponent<PolyTrailMoveTo>().SetTarget( dEnd_pos, Time.time );
		fx4.GetComponent<PolyTrailMoveTo>().ignoreX = true;
		fx4.GetComponent<PolyTrailMoveTo>().duration = time_d;
		fx4.GetComponent<SineTranslate>().duration = time_d;
		fx4.GetComponent<SineTranslate>().amplitude = new Vector3( 0.15f, 0f, 0f );
		fx4.GetComponent<SineTranslate>().frequency = new Vector3( 20f * speedRatio, 0f, 0f );
		fx4.GetComponent<SineTranslate>().Play();
	}




	/// <summary>
	/// For triggering horizontal strike colours (NO jelly support)
	/// </summary>
	/// <param name="pos">Blast Position.</param>
	bool RowBlast(Int2 pos, bool bypassStripeBlockers = false) {
		// Passing zero for waveDelay lets the overload below choose the delay from the column.
		return RowBlast( pos, 0f, 0f, bypassStripeBlockers );
	}

	/// <summary>
	/// Marks the row through pos for destruction, scanning right from pos itself and left from
	/// pos.x-1. Each scan stops at the first cell that can stop stripes, unless
	/// bypassStripeBlockers is set. Returns whether any marked cell was destroyed by a special
	/// candy.
	/// </summary>
	bool RowBlast( Int2 pos, float waveDelay, float phaseOffset, bool bypassStripeBlockers = false ) {
		bool foundSpecial = false;
		Int2 p = new Int2( pos.x, pos.y ); 	// The candy position

		if ( waveDelay <= 0f ) {
			// Columns in the outer quarters spread at 0.08 s per cell, and inner ones at 0.15.
			// Example: with nX 8, columns 0-1 and 7 use 0.08, and columns 2-6 use 0.15.
			waveDelay = ( pos.x < nX * 0.25f || pos.x > nX * 0.75 ) ? 0.08f : 0.15f;
		}

		// Do destory the candies.
		for ( int i = pos.x; i < nX; i++ )
		{
			// The right scan includes the origin, so if the origin itself stops stripes this loop
			// ends at once, while the left scan still runs.
			p.x = i;
			if ( IsValidIndex( p ) )
			{
				// If the candy we hit can stop stripes, stop the row from destorying more.
				if ( CanStopStripes( p ) == false || bypassStripeBlockers ) 
				{
					// Note when chocolate gets cleared by the blast
					if ( GetCandy( p ).modifier == CandyModifier.PawPrint )
					{	
						wasChocolateCleared = true;
					}

					GetCandy( p ).destroyThis = true;
					// Delay grows with distance from the origin. Example: waveDelay 0.15, origin x
					// 3 and cell x 6 give 0.45 plus phaseOffset.
					GetCandy( p ).deathDelay = waveDelay * Mathf.Abs( p.x - pos.x ) + phaseOffset;
					if ( DestroyedBySpecialCandy( p ) == true )
					{
						foundSpecial = true;
					}
				}
				else
				{
					// A blocker that is not invincible is still destroyed, 0.2 s earlier than its
					// slot in the wave.
					if ( IsInvincible( p ) == false ) {
						GetCandy( p ).destroyThis = true;
						GetCandy( p ).deathDelay = waveDelay * Mathf.Abs( p.x - pos.x ) + phaseOffset - 0.2f;
						if ( DestroyedBySpecialCandy( p ) == true ) {
							foundSpecial = true;
						}
					}
					// A moveable blocker is pushed in the direction of travel, with a stiffer
					// spring and the same timing as its death delay.
					if ( IsMoveable( p ) == true ) {
						GetTranslator( p ).SetSpringTightness( 2f );
						GetTranslator( p ).AddVelocity( new Vector3( 0.75f, 0f, 0f ), waveDelay * Mathf.Abs( p.x - pos.x ) + phaseOffset - 0.2f );
					}

					// Nothing past the blocker is touched on this side.
					break;
				}
			}
		}

		// Check the left side
		for (int i=pos.x-1; i>-1; i--)
		{
			// This mirrors the right scan, with the push direction negated.
			p.x = i;
			if (IsValidIndex(p))
			{
				if ( CanStopStripes( p ) == false || bypassStripeBlockers ) 
				{
					if ( GetCandy( p ).modifier == CandyModifier.PawPrint )
					{	
						wasChocolateCleared = true;
					}

					GetCandy( p ).destroyThis = true;
					GetCandy( p ).deathDelay = waveDelay * Mathf.Abs( p.x - pos.x ) + phaseOffset;
					if ( DestroyedBySpecialCandy( p ) == true ) {
						foundSpecial = true;
					}
				}
				else
				{
					if ( IsInvincible( p ) == false ) {
						GetCandy( p ).destroyThis = true;
						GetCandy( p ).deathDelay = waveDelay * Mathf.Abs( p.x - pos.x ) + phaseOffset - 0.2f;
						if ( DestroyedBySpecialCandy( p ) == true ) {
							foundSpecial = true;
						}
					}
					if ( IsMoveable( p ) == true ) 
					{
						GetTranslator( p ).SetSpringTightness( 2f );
						GetTranslator( p ).AddVelocity( new Vector3( -0.75f, 0f, 0f ), waveDelay * Mathf.Abs( p.x - pos.x ) + phaseOffset - 0.2f );
					}
					break;
				}
			}
		}

		// Holds back anchoring for one second so the row's staggered deaths can play out.
		SetNextMoveToAt(Time.time + 1f);

		return foundSpecial;

	}

	/// <summary>
	/// Only moves nextMoveToAt later, and only by more than two frames' worth. Example: with
	/// nextMoveToAt 10 and deltaTime 0.016, t 10.03 is ignored and t 10.05 is accepted. When
	/// accepted, every cell's animation start is delayed and every candy is snapped to its own
	/// cell.
	/// </summary>
	void SetNextMoveToAt(float t) {
		// Make sure you don't let the the anchoring happen until the closest cascade point.
		if ( t > nextMoveToAt + Time.deltaTime * 2f ) {
			nextMoveToAt = t;
			this.ArrayFcn( AnimPause );						// Set the pause delays
			this.ArrayFcn( AnchorCandies );					// Since this is a move, anchor the candies
		}
	}

	void AnimPause(Int2 pos)
	{
		// Uses the board-wide settle time just set by SetNextMoveToAt.
		AnimPause(pos, nextMoveToAt);
	}

	/// <summary>
	/// Delays one candy's animation start to startTime. It never moves a start earlier, and it does
	/// nothing when the cell has no object or no TranslateCandy.
	/// </summary>
	void AnimPause(Int2 pos, float startTime)
	{
		if ( GetCandy( pos ).obj ) {
			TranslateCandy e = GetCandy( pos ).obj.GetComponent<TranslateCandy>();
			if ( e ) {
				// If this candy is currently doing something towards the current time, flag it so it has a chance to ignore the calls to this later (less of a hitch)
				if ( e.GetStartTime() < startTime ) {
					// nextArrayCheck becomes at least startTime plus one swap, and nextCascadeStep
					// at least half a swap after that. Both values only grow.
					if ( startTime + SWAP_DURATION> nextArrayCheck ) {
						nextArrayCheck = startTime + SWAP_DURATION;
						nextCascadeStep = Mathf.Max( nextArrayCheck + SWAP_DURATION * 0.5f, nextCascadeStep );
					}
					e.SetStartTime( startTime );
				}
			}	
		}
	}

	/// <summary>
	/// This method determines what the majority colour will for a vanilla colour+colour movement.
	/// </summary>
	void SetMajorityTarget()
	{	
		// CountCandies fills nCandies with per-colour counts for indices 0-5, in the order matched
		// by the switch below.
		this.ArrayFcn( CountCandies );
		int majority = 0;
		int max = 0;
		for (int i=0; i<6; i++)
		{
			// The strict comparison keeps the lower index on a tie. If every count is zero,
			// majority stays 0 and Red is chosen.
			if (nCandies[i]>max)
			{
				max = nCandies[i];
				majority = i;
			}
		}
		switch (majority)
		{
		case 0:
			targetType = CandyType.Red;
			break;
		case 1:
			targetType = CandyType.Orange;
			break;
		case 2:
			targetType = CandyType.Yellow;
			break;
		case 3:
			targetType = CandyType.Green;
			break;
		case 4:	
			targetType = CandyType.Blue;
			break;
		case 5:
			targetType = CandyType.Purple;
			break;
		}
	}

	/// <summary>
	/// For triggering a square blast wrapper
	/// </summary>
	/// <param name="pos">The blast position.</param>
	/// <param name="radius">The blast radius.</param>
	bool SquareBlast(Int2 pos, int radius) {
		// Covers the square from pos-radius to pos+radius inclusive: 3x3 for radius 1 and 5x5 for
		// radius 2. Cells off the board are skipped by IsValidIndex.
		bool foundSpecial = false;
		Int2 p = new Int2(pos.x, pos.y);	// The candy position

		// Destory the candies 
		for (int j=pos.y-radius; j<pos.y+radius+1; j++)
		{
			for (int i=pos.x-radius; i<pos.x+radius+1; i++)
			{
				p.x = i;
				p.y = j;
				if (IsValidIndex(p))
				{
					// Note when chocolate gets cleared by the blast
					if ( GetCandy( p ).modifier == CandyModifier.PawPrint )
					{	
						wasChocolateCleared = true;
					}

					// Clear any jelly under the blast
					RemoveJellyAt( pos, p );
					
					// Empty cells are not marked for destruction, but they still go through the
					// jelly and special-candy checks.
					if ( GetCandy( p ).modifier != CandyModifier.EmptyCell )
					{
						GetCandy( p ).destroyThis = true;
					}

					if ( DestroyedBySpecialCandy( p ) == true )
					{
						foundSpecial = true;
					}
				}
			}
		}

		// Any radius above 1 uses the big-blast visuals and stronger push.
		BlastAnimation( pos, ( radius > 1 ) ); 

		return foundSpecial;
	}

	/// <summary>
	/// For triggering the jelly at a certain offset position.
	/// </summary>
	/// <param name="pos">The origin of the blast.</param>
	/// <param name="pos2">The position of the jelly.</param>
	bool RemoveJellyAt( Int2 pos, Int2 pos2 ) {
		// Returns true only when single jelly is removed. Double jelly away from the origin, and
		// any jelly that ProtectsJelly covers, are left alone.
		bool returnValue = false;
		if ( ProtectsJelly( pos2 ) == false ) {
			if ( GetMask( pos2 ).type == MaskType.Jelly1 ) {
				returnValue = true;
				// Clearing jelly holds back anchoring by 0.9 s.
				SetNextMoveToAt(Time.time + 0.9f);
				GetMask( pos2 ).type = MaskType.None;
				level.JellyCleared( pos2 );
				CreateMaskModel( pos2 );
				if ( isBot == false ) {
					Vector3 fxPosition = IndexToWorld( pos2 );
					fxPosition.z -= 0.2f;
					GameObject fx = UnityEngine.Object.Instantiate( this.silverFoilFX, fxPosition, Quaternion.identity ) as GameObject;
					// The foil burst is timed from the origin candy's death delay plus 0.4 s. Its
					// first child's AutoDestruct uses the same delay.
					float timeBeforeDisplay = GetCandy( pos ).deathDelay + 0.4f;
					fx.particleSystem.startDelay = timeBeforeDisplay;
					fx.particleSystem.Play();
					if ( fx.transform.childCount > 0 ) {
						fx.transform.GetChild( 0 ).GetComponent<AutoDestruct>().duration = timeBeforeDisplay;
						fx.transform.GetChild( 0 ).GetComponent<AutoDestruct>().enabled = true;
					}
				}
			}
			else if (GetMask(pos2).type == MaskType.Jelly2) {
				// Double jelly drops to single jelly only when this cell is the blast origin. It
				// then returns false, because jelly remains.
				if ( pos.x == pos2.x && pos.y == pos2.y ) {
					GetMask( pos ).type = MaskType.Jelly1;
					CreateMaskModel( pos );
					if ( isBot == false ) {
						Vector3 fxPosition = IndexToWorld( pos2 );
						fxPosition.z -= 0.2f;
						GameObject fx = UnityEngine.Object.Instantiate( this.goldFoilFX, fxPosition, Quaternion.identity ) as GameObject;
						// The gold burst has no extra 0.4 s, so it plays as soon as the origin
						// candy dies.
						float timeBeforeDisplay = GetCandy( pos ).deathDelay;
						fx.particleSystem.startDelay = timeBeforeDisplay;
						fx.particleSystem.Play();
						if ( fx.transform.childCount > 0 ) {
							fx.transform.GetChild( 0 ).GetComponent<AutoDestruct>().duration = timeBeforeDisplay;
							fx.transform.GetChild( 0 ).GetComponent<AutoDestruct>().enabled = true;
						}
					}
				}
			}
		}
		return returnValue;
	}



	/// <summary>
	/// Snaps the candy back to its own cell. ArrayFcn applies this to every cell.
	/// </summary>
	void AnchorCandies(Int2 pos) {
		SetCandyPos(pos, pos);
	}


	void AnchorCandies2(Int2 pos) {
		SetCandyPos2(pos, pos);
	}

	public void ReAnchorCandies() {
		this.ArrayFcn(AnchorCandies);
	}

	public void ReAnchorCandies2() {
		this.ArrayFcn(AnchorCandies2);
	}

	/// <summary>
	/// Clears all highlights first, so only the given positions stay highlighted. Each listed
	/// position needs a candy object, since obj.transform is read directly.
	/// </summary>
	public void HighlightCells(Int2[] positions)
	{
		UnHighlightCells();	
		for (int i=0; i<positions.Length; i++)
		{
			Int2 pos = positions[i];
			// Moves the candy to z -1 while keeping its x and y.
			GetCandy(pos).obj.transform.localPosition = new Vector3(GetCandy(pos).obj.transform.localPosition.x,
													 				GetCandy(pos).obj.transform.localPosition.y,
			                                         				-1f);
			GetMask(pos).isHighlighted = true;
			CreateMaskModel(pos);
			SetCandyPos3(pos, pos);
		}
	}

	public void UnHighlightCells()
	{
		this.ArrayFcn(UnHighlightCell);
	}

	/// <summary>
	/// Undoes HighlightCells for one cell: z goes back to 0, the mask is rebuilt unhighlighted, and
	/// the candy is placed with SetCandyPos2.
	/// </summary>
	void UnHighlightCell(Int2 pos)
	{
		GetCandy(pos).obj.transform.localPosition = new Vector3(GetCandy(pos).obj.transform.localPosition.x,
		                                         				GetCandy(pos).obj.transform.localPosition.y, 0f);
		GetMask(pos).isHighlighted = false;
		CreateMaskModel(pos);
		SetCandyPos2(pos, pos);
	}

	/// <summary>
	/// Does visual effects for the square blast
	/// </summary>
	/// <param name="blastPos">The position of the blast.</param>
	/// <param name="isBigBlast">Is this a radius 2 blast?</param>
	void BlastAnimation(Int2 blastPos, bool isBigBlast) {
		// The short form always shows the blast particles.
		BlastAnimation( blastPos, isBigBlast, true );
	}

	void BlastAnimation(Int2 blastPos, bool isBigBlast, bool showBlastParticles) {
		// Bots return before any anchoring, bombTriggered or animation pause, not just before the
		// particles.
		if ( isBot ) {
			return;
		}

		// Snaps every candy to its cell before impulses are added, so pushes start from rest
		// positions.
		ArrayFcn(AnchorCandies);
		
		bombTriggered = true;
		
		Int2 p = new Int2(-1, -1);
		for (int j=0; j<nY; j++) {
			for (int i=0; i<nX; i++)
			{
				p.x = i;
				p.y = j;
				if (IsMoveable(p) && GetTranslator(p)) 
				{
					float velDuration = 1.25f;
					float maxVel = 2.5f;
					float gaussWidth = 0.4f;
					
					// A big blast uses maxVel 3.125 and gaussWidth 0.5.
					if (isBigBlast) {
						maxVel *= 1.25f;
						gaussWidth *= 1.25f;
					}
					
					Vector3 direction = IndexToWorld(p)-IndexToWorld(blastPos);
					float dist = direction.magnitude;
					direction = (dist > 0)? direction.normalized : direction;
					// Initial normal
					Vector3 impulse = maxVel * direction * Mathf.Exp(-Mathf.Pow(dist, 2) / Mathf.Pow(gaussWidth, 2));
					// Pushes at or below 0.025 are dropped. This includes the origin cell, whose
					// distance and direction are zero.
					if (impulse.magnitude > 0.025f) {
						// The push is delayed by distance over 1.25, so it ripples outward from
						// the blast.
						GetTranslator(p).AddVelocity(impulse,dist / velDuration);
					}
				}

				// Have the frozen candies kick in at the right time
				if (i == blastPos.x && j == blastPos.y && GetCandy( blastPos ).modifier != CandyModifier.None ) {
					// A modified candy at the origin resumes after 0.4 s, and every other cell
					// after 0.75 s.
					AnimPause( p, Time.time + 0.4f );
				}
				else {
					AnimPause( p, Time.time + 0.75f );
				}
			}
		}
		
		Quaternion rotation = Quaternion.identity;
		Vector3 blastPosition = new Vector3( IndexToWorld( blastPos ).x, IndexToWorld( blastPos ).y, IndexToWorld( blastPos ).z - 0.5f );
		if ( showBlastParticles ) {
			// The big prefab keeps its own colour. The small one is tinted by the origin candy's
			// colour, and other types keep the prefab colour.
			if ( isBigBlast ) {
				UnityEngine.Object.Instantiate(squareBlastBig, blastPosition, rotation );
			} else {
				GameObject FX = (GameObject)UnityEngine.Object.Instantiate( squareBlast, blastPosition, rotation );
				switch ( this.GetCandy( blastPos ).type ) {
					case CandyType.Red:
						FX.particleSystem.startColor = new Color( 1f, 0f, 0f, 1f );
						break;
					case CandyType.Orange:
						FX.particleSystem.startColor = new Color( 1f, 0.5f, 0f, 1f );
						break;
					case CandyType.Yellow:
						FX.particleSystem.startColor = new Color( 1f, 1f, 0f, 1f );
						break;
					case CandyType.Green:
						FX.particleSystem.startColor = new Color( 0f, 1f, 0f, 1f );
						break;
					case CandyType.Blue:	
						FX.particleSystem.startColor = new Color( 0f, 0.5f, 1f, 1f );
						break;
					case CandyType.Purple:
						FX.particleSystem.startColor = new Color( 1f, 0f, 1f, 1f );
						break;
				}
			}
		}
	}

	/// <summary>
	/// Returns null when the cell has no object or the object has no TranslateCandy, so callers
	/// test the result before use.
	/// </summary>
	TranslateCandy GetTranslator(Int2 pos) {	
		TranslateCandy retVal = null;
		if ( GetCandy( pos ).obj ) {
			retVal = GetCandy( pos ).obj.GetComponent<TranslateCandy>();
		}
		return retVal;
	}
}
