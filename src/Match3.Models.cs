/*
 * Runs special candy effects, decides when a cell's candy is removed, and builds the visible
 * GameObjects for each board cell. TriggerBombs and SearchAndDestroy act on per-cell records
 * reached through GetCandy and GetMask, reading flags such as destroyThis, destroySpecial,
 * matchNearby and protectThis. CreateCandyModel and CreateMaskModel first queue the cell object's
 * existing children for destruction, then instantiate prefabs from indexed arrays (candyModels,
 * levelEditorModels, gridCellModels, gridModels2) and parent them under that object. In landscape
 * on short screens, models are squashed in z by 68/74 (about 0.919).
 */
using UnityEngine;

public partial class Match3 : MonoBehaviour {
	#region Functions
		/// <summary>
		/// Checks the candy's modifier and runs at most one bomb effect. Returns true when a branch
		/// ran, so the caller knows an animation was started. Any other modifier leaves the cell
		/// untouched and returns false.
		/// </summary>
		private bool TriggerBombs(Int2 pos){
			bool isAnimationPlaying = false;


			//Update small bomb
			if(GetCandy(pos).modifier==CandyModifier.SmallBomb){
				isAnimationPlaying = true;
				// The modifier is cleared before the blast is run, so during the blast this cell
				// already reads as a plain candy.
				GetCandy(pos).modifier=CandyModifier.None;

				SquareBlast(pos, 1);
				GetCandy(pos).destroyThis = true;
				GetCandy(pos).destroySpecial = true;
				// The candy is not removed here; it is flagged for destruction with a 0.25 s
				// delay, and the flags are left for a later pass.
				GetCandy(pos).deathDelay = 0.25f;

				// SFX - Bomb 2 Pop ( PowerUp - Popping2)
				if(Time.time>SFXnextPopping2 && PlayerProfile.soundVolume>0){
					SFXnextPopping2 = Time.time+SFXdurationPopping2;
					FXSoundManager.Instance.PlaySound("pu_popping_2nd", 0f, 1);		
				}
			}

			//Update big bomb
			else if(GetCandy(pos).modifier==CandyModifier.BigBomb){
				// Unlike the small bomb, the big bomb unfreezes its cell first. Its SquareBlast
				// call gets 2 where the small bomb passes 1.
				UnFreeze(pos);
				isAnimationPlaying = true;
				GetCandy(pos).modifier=CandyModifier.None;

				SquareBlast(pos, 2);
				GetCandy(pos).destroyThis = true;
				GetCandy(pos).destroySpecial = true;
				GetCandy(pos).deathDelay = 0.25f;
				
				// SFX - Bomb 2 Pop ( PowerUp - Popping2)
				if(Time.time>SFXnextPopping2 && PlayerProfile.soundVolume>0){
					SFXnextPopping2 = Time.time+SFXdurationPopping2;
					FXSoundManager.Instance.PlaySound("pu_popping_2nd", 0f, 1);		
				}
			}
			
			//Update colour bomb
			else if(GetCandy(pos).modifier==CandyModifier.ColourBombWrapped){
				UnFreeze(pos);
				// Both colour bomb delay counters are reset to zero before the colour bomb
				// sequence starts.
				nextCBombDelay = 0;
				cBombDelay = 0;
				
				isAnimationPlaying = true;
				// SetMajorityTarget is called before targetType is passed to the animation, so the
				// animation gets the value as it stands after that call.
				SetMajorityTarget();
				PlayCBombAnim(targetType);
				// A new Int2 is built here so that colourBombPos does not share the caller's pos
				// object.
				colourBombPos = new Int2 (pos.x, pos.y);
				GetCandy(pos).modifier=CandyModifier.None;
				DestroyCandy(pos);

				// The blast is passed to ReArrayFcn as a method rather than called here, after
				// this cell's candy has already been destroyed.
				ReArrayFcn(ColourBombBlast);
			}
			
			//Update ice
			else if(GetCandy(pos).modifier==CandyModifier.IceBombTriggered){
				// UnFreeze is called both before and after the ice blast. The board bomb branch
				// below does the same.
				UnFreeze(pos);
				isAnimationPlaying = true;
				GetCandy(pos).modifier=CandyModifier.None;
				IceBombBlast(pos);
				UnFreeze(pos);
				
				DestroyCandy(pos);
			}
			
			//Update board bomb
			else if(GetCandy(pos).modifier==CandyModifier.BoardBombTriggered){
				UnFreeze(pos);
				isAnimationPlaying = true;
				GetCandy(pos).modifier=CandyModifier.None;
				BoardBombBlast(pos);
				UnFreeze(pos);
				
				DestroyCandy(pos);
			}
			
			return isAnimationPlaying;
		}	
	
		/// <summary>
		/// Runs two separate removal checks on one cell. The first removes candies flagged
		/// destroyThis, unless protectThis is set. The second removes blocker-type modifiers when a
		/// match is next to them or a special hit them, and it ignores protectThis. Returns true if
		/// either check removed the candy.
		/// </summary>
		private bool SearchAndDestroy(Int2 pos){
			bool hadMatches = false;
			if(!GetCandy(pos).protectThis){
				if(GetCandy(pos).destroyThis){
					DestroyCandy(pos);
					hadMatches = true;
				}
			}
			if(IsDestroyedByNearbyMatch(pos)){
				if(GetCandy(pos).matchNearby || GetCandy(pos).destroySpecial){
					if(GetCandy(pos).modifier == CandyModifier.PawPrint){
						wasChocolateCleared = true;
						nChocolate--;
					}
					DestroyCandy(pos);
					// Only this second path marks the move as player-made. The plain destroyThis
					// path above does not.
					isMoveHuman = true;
					hadMatches = true;
				}
			}
			return hadMatches;
		}
	
		/// <summary>
		/// Returns true for eight modifiers: the three Meringe levels, Liquorice, BoardBomb,
		/// IceBomb, FortuneCookie and CostumeContainer. Every other modifier, including PawPrint,
		/// returns false.
		/// </summary>
		private bool IsDestroyedByNearbyMatch(Int2 pos){
			bool returnVal = false;
			switch(GetCandy(pos).modifier){
			case CandyModifier.Meringe:
				returnVal = true;
				break;
			case CandyModifier.Meringe2:
				returnVal = true;
				break;
			case CandyModifier.Meringe3:
				returnVal = true;
				break;
			case CandyModifier.Liquorice:
				returnVal = true;
				break;
			case CandyModifier.BoardBomb:
				returnVal = true;
				break;
			case CandyModifier.IceBomb:
				returnVal = true;
				break;
			case CandyModifier.FortuneCookie:
				returnVal = true;
				break;
			case CandyModifier.CostumeContainer:
				returnVal = true;
				break;
			default:
				break;
			}
			return returnVal;
		}
	
		/// <summary>
		/// Only PawPrint counts as destroyed by a nearby blast.
		/// </summary>
		private bool IsDestroyedByNearbyBlast(Int2 pos){
			bool returnVal = false;
			if(GetCandy(pos).modifier == CandyModifier.PawPrint){
				returnVal = true;
			}
			return returnVal;
		}
		public void SetNextSuggestion(float newTime){
			nextSuggestion = newTime;
		}
		
		/// <summary>
		/// Rebuilds the visual for one candy cell. It makes the root object if none exists, clears
		/// its children and adds a new model. That model comes from the level editor icon set or
		/// from candyModels, depending on the mode and the cell's contents.
		/// </summary>
		private void CreateCandyModel(Int2 pos, float delay = 0){
			if(delay > 0.0f){
				// A positive delay pushes the next hint back until the delayed animation has
				// finished plus 1.75 s. For example, delay 0.5 at time 10 gives 12.25. A zero
				// delay leaves nextSuggestion unchanged.
				nextSuggestion = Time.time + delay + 1.75f;
			}

			// Handle player candy graphics (used in multiplayer)
			if (isBot)
				return;

			// The root dummy is created once per cell and reused on later rebuilds. It is parented
			// under levelObjects.
			if(!GetCandy(pos).obj){
				GetCandy(pos).obj = Instantiate(candyDummy, IndexToWorld(pos), Quaternion.Euler(0,0,0)) as GameObject;
				GetCandy(pos).obj.transform.parent = levelObjects;
				
			}
			
			// Clear up models
			if(GetCandy(pos).obj.transform.childCount>0){
				// Unity's Object.Destroy is deferred, so childCount does not shrink during this
				// loop and every child is visited.
				for(int i = 0; i < GetCandy(pos).obj.transform.childCount; i++){

					// ensure chocolate isn't removed from the clone upon initialization
					if(GetCandy(pos).modifier == CandyModifier.PawPrint){
						Transform child =  GetCandy(pos).obj.transform.GetChild(i);
						if(child.gameObject.name.Contains("Paw") == true){
							// Returning here leaves the whole method, so no new model is built for
							// this paw print cell. Children already visited in this loop have
							// still been queued for destruction.
							return;
						}
					} 
					Object.Destroy(GetCandy(pos).obj.transform.GetChild(i).gameObject);
				}
			}
			
			bool mask_seed=false;

			if(isLevelEditor){
				// In the editor, incr is an offset added to TypeToIndex of the candy type to pick
				// a levelEditorModels entry. Meringe uses offset 0, overrideSeed with a lookup
				// index from 0 to 6 uses 6, and Gobstopper uses 21. Later checks overwrite earlier
				// ones, so Gobstopper wins. For example, a type index of 2 on a gobstopper picks
				// entry 23.
				int n = GetLookupIndex(GetCandy(pos));	

				// Meranges
				int incr=0;
								if(GetCandy(pos).type != CandyType.None && GetCandy(pos).modifier == CandyModifier.Meringe && !IsBoundary(pos))
				{
					mask_seed=true;
				}
				if(GetCandy(pos).overrideSeed && n < 7 && n >= 0 && !IsBoundary(pos))
				{
					incr=6;
					mask_seed=true;
				}
				if(GetCandy(pos).type != CandyType.None && GetCandy(pos).modifier == CandyModifier.Gobstopper && !IsBoundary(pos))
				{
					incr=21;
					mask_seed=true;
				}
				
				// When an editor icon is placed, mask_seed also stops the normal candy model below
				// from being created for this cell.
				if(mask_seed){
				
				GameObject temp_seed = Instantiate(levelEditorModels[TypeToIndex(GetCandy(pos).type)+incr], IndexToWorld(pos), Quaternion.Euler(90f, 180f, 0f)) as GameObject;
				temp_seed.transform.position = IndexToWorld(pos);
				temp_seed.transform.parent = GetCandy(pos).obj.transform;
				temp_seed.transform.localPosition = new Vector3(0,0,0);
				}
				}
			
			// Create candy model contents
			if(mask_seed==false && GetMask(pos).type != MaskType.BoundaryFallThrough && GetMask(pos).type != MaskType.Boundary){
				int index = GetLookupIndex(GetCandy(pos));
				GameObject candyMod = Instantiate(candyModels[index], IndexToWorld(pos), Quaternion.Euler(90f,180f,0)) as GameObject;
				candyMod.transform.parent = GetCandy(pos).obj.transform;
				candyMod.transform.localPosition = new Vector3(0,0,0);
				
				// if animateOnAwake is true, perform animation
				if(GetCandy(pos).animateOnAwake){
					BouncePopAnimation temp = candyMod.GetComponent<BouncePopAnimation>();
					if(temp){
						// The flag is cleared as soon as an animation component is found, so a
						// later rebuild of this cell does not replay the pop.
						GetCandy(pos).animateOnAwake = false;
						if(GetCandy(pos).isBooster){
							temp.delay = delay;
							temp.startTime = Time.time + delay;
							temp.StartAnimation();
							temp.enabled = true;
						} else {
							temp.StartAnimation();
						}
					}

					BouncePopAnimationLossy bounceLossy = candyMod.GetComponent<BouncePopAnimationLossy>();
					if(bounceLossy){
						GetCandy(pos).animateOnAwake = false;
						if(GetCandy(pos).isBooster){
							// Invoke calls StartAnimation by name after delay seconds. Non-booster
							// candies start right away.
							bounceLossy.Invoke("StartAnimation", delay);
						} else {
							bounceLossy.StartAnimation();
						}
					}
				}
				
				// if the candy is wrapped, animate it
				if(GetCandy(pos).modifier == CandyModifier.Wrapped){
					SineScaleCandy temp = candyMod.GetComponent<SineScaleCandy>();
					if(temp){
						//if in ice, disable the sine scaling
						if(IsIce(pos)){
							temp.enabled = false;
						} else {
							temp.enabled = true;
						}
					}
				} else if(GetCandy(pos).modifier == CandyModifier.Meringe){
					//add random rotation for the meranges
					candyMod.transform.GetChild(1).localRotation = GetCookieRotation(pos);
					
					//iPhone 4 Scale
					if(Screen.height<=700.0f*uiScale){
						candyMod.transform.localScale = new Vector3(1f, 1f, 68.0f/74.0f);
					} else {
						candyMod.transform.localScale = new Vector3(1f, 1f, 1f);
					}

				} else if(GetCandy(pos).modifier == CandyModifier.MetalWall){
					//iPhone 4 Scale
					if(Screen.height<=700.0f*uiScale){
						candyMod.transform.localScale = new Vector3(1f, 1f, 68.0f/74.0f);
					} else {
						candyMod.transform.localScale = new Vector3(1f, 1f, 1f);
					}

				} else if(GetCandy(pos).modifier == CandyModifier.BoardBombTriggered){
					//shift half in z-value towards camera
					candyMod.transform.position = candyMod.transform.position + new Vector3(0f, 0f, -0.05f*pos.x);
				}
			}
		}

		/// <summary>
		/// Picks a fixed rotation for each cell so that meringues look varied, yet the same cell
		/// always gets the same rotation. pos.y must be from 0 to 8, because indices has nine
		/// entries.
		/// </summary>
		private Quaternion GetCookieRotation(Int2 pos){
			
			float[] anglesY = new float[]{10,20,75,-13,-25,170,200,44,-44};
			float[] anglesZ = new float[]{0, 0, 0, 180, 180, 0, 180, 0 ,0};
			
			int[] indices = new int[]{0,5,-1,3,4,2,-2,6,-8};
			
			// The counter is wrapped into 0 to 8 by steps of 8. For example, x = 7 and y = 1 give
			// 12, which wraps to 4, giving Euler(180, -25, 0). x = 0 and y = 8 give -8, which
			// wraps to 0, giving Euler(0, 10, 0).
			int counter = pos.x+indices[pos.y];
			if(counter < 0){
				while(counter < 0){
					counter+=8;
				}
			} else {
				while(counter > 8){
					counter-=8;
				}
			}

			// The anglesZ values are used as the first (x) Euler angle, and the anglesY values as
			// the y angle.
			return Quaternion.Euler(anglesZ[counter],anglesY[counter] ,0);
		}
		
	#region Mask
		/// <summary>
		/// Rebuilds everything drawn under a mask cell's object. This covers the grid backing or
		/// edge, the highlight, jelly, ice, portals, the exit marker and the level editor icons,
		/// each placed at a set z offset in front of or behind the board.
		/// </summary>
		private void CreateMaskModel(Int2 pos){
			Vector3 a = new Vector3(90,0,0);
			Quaternion rotation = Quaternion.Euler(a);
			if(GetMask(pos).obj){
				if(GetMask(pos).obj.transform.childCount>0){	// clear up previous model
					for(int i = 0; i < GetMask(pos).obj.transform.childCount; i++){
						Object.Destroy(GetMask(pos).obj.transform.GetChild(i).gameObject);
					}
				}
			}
			
			int index = -1;
			
			// create grid model
			Int2 maskModelPos = new Int2(pos.x, pos.y);
			// CreateMaskDummy runs before any model below is parented under GetMask(pos).obj.
			CreateMaskDummy(pos);
			bool hasNeighbours = false;
			// Walks maskModelPos through (x-1,y), (x,y-1), (x+1,y) and (x,y+1). hasNeighbours is
			// true only if the cell and all four of those orthogonal neighbours are not
			// boundaries. Any other cell gets an edge from CreateEdge instead of a plain grid
			// tile.
			if(!IsBoundary(maskModelPos)){
				maskModelPos.x-=1;
				if(!IsBoundary(maskModelPos)){
					maskModelPos.x+=1;
					maskModelPos.y-=1;
					if(!IsBoundary(maskModelPos)){
						maskModelPos.y+=1;
						maskModelPos.x+=1;
						if(!IsBoundary(maskModelPos)){
							maskModelPos.x-=1;
							maskModelPos.y+=1;
							if(!IsBoundary(maskModelPos)){
								hasNeighbours = true;
								
							}
						}
					}
				}
			}

			{
				float xScale = 1;
				float vertexScale = 1.0f;
				if(Application.platform == RuntimePlatform.Android)
				{
					// On Android, grid tiles are enlarged by 1% on the x and vertex axes.
					vertexScale = 1.01f;
					xScale = 1.01f;
				}
				if(hasNeighbours){
					Vector3 pos2 = IndexToWorld(pos);
					pos2.z += 0.1f;

					Vector3 offset = new Vector3(0, 0, 0.15f);
					// The tile is first instantiated at z + 0.1 and then moved to z + 0.15.
					GameObject newGridModel = Instantiate(gridCellModels[GetGridIndex(pos)], pos2, Quaternion.Euler(90, 90, 270)) as GameObject;
					newGridModel.transform.position = IndexToWorld(pos) + offset;
					newGridModel.transform.parent = GetMask(pos).obj.transform;
					
					// Portrait never gets the 68/74 squash. This check uses the screenHeight
					// field, while the candy scaling uses Screen.height.
					if(isPortrait){
						UI.VertexScale(newGridModel.transform, xScale,vertexScale,vertexScale);
					} else {
						//iPhone 4 Scale
						if(screenHeight<=700.0f*uiScale){
							UI.VertexScale(newGridModel.transform, xScale,vertexScale,vertexScale*68.0f/74.0f);
						} else {
							UI.VertexScale(newGridModel.transform, xScale,vertexScale,vertexScale);
						}
					}
				} else {
					CreateEdge(pos);
				}

				// Mask/Grid scale (for large model)
				{
					if(GetCandy(pos).modifier == CandyModifier.Meringe 
						|| GetCandy(pos).modifier == CandyModifier.Meringe2 
						|| GetCandy(pos).modifier == CandyModifier.Meringe3 
						|| GetCandy(pos).modifier == CandyModifier.MetalWall)
					{	
						// This resets the candy model's scale for meringue and metal wall cells.
						// CreateCandyModel also sets that scale, so whichever of the two runs last
						// decides it.
						if(GetCandy(pos).obj != null && GetCandy(pos).obj.transform.childCount>0){
							//iPhone 4 Scale
							if(Screen.height<=700.0f*uiScale){
								GetCandy(pos).obj.transform.GetChild(0).localScale = new Vector3(xScale,vertexScale,vertexScale*68.0f/74.0f);
							} else {
								GetCandy(pos).obj.transform.GetChild(0).localScale = new Vector3(xScale,vertexScale,vertexScale);
							}
						}
					}
				}
			}
			
			if(GetMask(pos).isHighlighted){
				// The highlight overlay sits at z - 0.16, in front of the grid tile at + 0.15. It
				// uses smaller Android enlargements than the tile.
				Vector3 offset = new Vector3(0, 0, -0.16f);
				
				Vector3 pos2 = IndexToWorld(pos);
				pos2.z += 0.1f;
				
				GameObject gridModel2 = Instantiate(gridModels2[22], pos2, Quaternion.Euler(90, 90, 270)) as GameObject;
				gridModel2.transform.position = IndexToWorld(pos) + offset;
				gridModel2.transform.parent = GetMask(pos).obj.transform;
				float xScale = 1;
				float vertexScale = 1.0f;
				if(Application.platform == RuntimePlatform.Android)
				{
					vertexScale = 1.004f;
					xScale = 1.003f;

				}
				if(isPortrait){
					UI.VertexScale(gridModel2.transform, xScale,vertexScale,vertexScale);
				} else {
					//iPhone 4 Scale
					if(screenHeight<=700.0f*uiScale){
						UI.VertexScale(gridModel2.transform, xScale,vertexScale,vertexScale*68.0f/74.0f);
					} else {
						UI.VertexScale(gridModel2.transform, xScale,vertexScale,vertexScale);
					}
				}
			}

			// Maps the mask type to a candyModels index. Ice jelly reuses the plain jelly models
			// (52 and 53), and the ice itself is added separately below. Types with no case keep
			// -1 and get no model here.
			switch(GetMask(pos).type){
			case MaskType.Jelly1:
				index = 52;
				break;
			case MaskType.Jelly2:
				index = 53;
				break;
			case MaskType.IceJelly1:
				index = 52;
				break;
			case MaskType.IceJelly2:
				index = 53;
				break;
			case MaskType.Boundary:
				if(isLevelEditor){
					index = 20;
					GameObject boundaryIcon = Instantiate(levelEditorModels[index], IndexToWorld(pos), Quaternion.Euler(0,0,0)) as GameObject;
					Vector3 boundaryIconPos = IndexToWorld(pos);
					boundaryIconPos.z = 0.04f;
					boundaryIcon.transform.position = boundaryIconPos;
					boundaryIcon.transform.parent = GetMask(pos).obj.transform;
					
					if(isPortrait){
						boundaryIcon.transform.localScale = new Vector3(0.97f,1.07f,1f);
					} else {
						// In landscape, the boundary icon's x and z scales are adjusted by the
						// cell width to height ratio.
						boundaryIcon.transform.localScale = new Vector3(0.97f*cellSize.x/cellSize.y, 0.97f, cellSize.y/cellSize.x);
					}
				}
				// A boundary only ever gets the editor icon above. Resetting to -1 skips the mask
				// model block below.
				index = -1;
				break;
			case MaskType.BoundaryFallThrough:
				index = -1;
				break;
			}
			
			// backSize is the z vertex scale applied to jelly models in landscape on short
			// screens.
			float backSize=0.92f;
			if(index > -1){
				GameObject newModel = null;
				Vector3 newModelPos = IndexToWorld(pos);
				switch(GetMask(pos).type){
				case MaskType.Jelly1:
					newModel = Instantiate(candyModels[index], IndexToWorld(pos), Quaternion.Euler(90,180,0)) as GameObject;
					newModelPos.z += 0.1f;
					
					if(GetMask(pos).isHighlighted){
						// A highlighted single jelly is pulled to a net z of -0.17, in front of
						// the highlight overlay at -0.16.
						newModelPos.z -= 0.27f;
					}
					
					if(!isPortrait && screenHeight<=700.0f*uiScale){
						UI.VertexScale(newModel.transform, 1,1, backSize);
					}
					break;
				case MaskType.Jelly2:
					newModel = Instantiate(candyModels[index], IndexToWorld(pos), Quaternion.Euler(90,180,0)) as GameObject;
					newModelPos.z += 0.1f;
					if(!isPortrait && screenHeight<=700.0f*uiScale){
						UI.VertexScale(newModel.transform, 1,1, backSize);
					}
					break;
				case MaskType.IceJelly1:
					newModel = Instantiate(candyModels[index], IndexToWorld(pos), Quaternion.Euler(90,180,0)) as GameObject;
					newModelPos.z += 0.1f;
					if(!isPortrait && screenHeight<=700.0f*uiScale){
						UI.VertexScale(newModel.transform, 1,1, backSize);
					}
					break;
				case MaskType.IceJelly2:
					newModel = Instantiate(candyModels[index], IndexToWorld(pos), Quaternion.Euler(90,180,0)) as GameObject;
					newModelPos.z += 0.1f;
					if(!isPortrait && screenHeight<=700.0f*uiScale){
						UI.VertexScale(newModel.transform, 1,1, backSize);
					}
					break;
				default:
					newModel = Instantiate(candyModels[index], IndexToWorld(pos), rotation) as GameObject;
					break;
				}
				
				newModel.transform.position = newModelPos;
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			
			// Ice
			if(IsIce(pos)){
				index = 80;
				GameObject iceModel = Instantiate(candyModels[index], IndexToWorld(pos), rotation) as GameObject;
				Vector3 iceModelPos = IndexToWorld(pos);
				if(GetMask(pos).isHighlighted){
					// A highlighted cell's ice is moved a full unit toward negative z, so it is
					// drawn in front of the highlight.
					iceModelPos.z--;
				}
				iceModel.transform.position = iceModelPos;
				iceModel.transform.parent = GetMask(pos).obj.transform;
			}
			
			// Portals
			if(GetMask(pos).isPortalAbove){
				index = 54;
				GameObject newModel = Instantiate(candyModels[index], IndexToWorld(pos), rotation) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			if(GetMask(pos).isPortalBelow){
				index = 55;
				GameObject newModel = Instantiate(candyModels[index], IndexToWorld(pos), rotation) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			
			// Exits
			if(GetMask(pos).isExit && GetMask(pos).type != MaskType.Boundary && GetMask(pos).type != MaskType.BoundaryFallThrough){
				index = 56;
				GameObject newModel = Instantiate(candyModels[index], IndexToWorld(pos), rotation) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			
			
			// Level designer
			if(GetMask(pos).isSpawnPoint 
				&& !GetMask(pos).canSpawnIngredients 
				&& !GetMask(pos).canSpawnGobstoppers 
				&& !GetMask(pos).canSpawnGobstoppers100 
				&& GetMask(pos).type != MaskType.Boundary 
				&& GetMask(pos).type != MaskType.BoundaryFallThrough 
				&& isLevelEditor){

				index = 18;
				
				GameObject newModel = Instantiate(levelEditorModels[index], IndexToWorld(pos), Quaternion.Euler(0,0,0)) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			if(GetMask(pos).isSpawnPoint 
				&& GetMask(pos).canSpawnIngredients 
				&& !GetMask(pos).canSpawnGobstoppers 
				&& !GetMask(pos).canSpawnGobstoppers100 
				&& GetMask(pos).type != MaskType.Boundary 
				&& GetMask(pos).type != MaskType.BoundaryFallThrough 
				&& isLevelEditor){

				index = 19;
				GameObject newModel = Instantiate(levelEditorModels[index], IndexToWorld(pos), Quaternion.Euler(0,0,0)) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			if(GetMask(pos).isSpawnPoint 
				&& !GetMask(pos).canSpawnIngredients 
				&& GetMask(pos).canSpawnGobstoppers 
				&& !GetMask(pos).canSpawnGobstoppers100 
				&& GetMask(pos).type != MaskType.Boundary 
				&& GetMask(pos).type != MaskType.BoundaryFallThrough 
				&& isLevelEditor){

				index = 28;
				
				GameObject newModel = Instantiate(levelEditorModels[index], IndexToWorld(pos), Quaternion.Euler(0,0,0)) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			if(GetMask(pos).isSpawnPoint 
				&& GetMask(pos).canSpawnIngredients 
				&& GetMask(pos).canSpawnGobstoppers 
				&& !GetMask(pos).canSpawnGobstoppers100 
				&& GetMask(pos).type != MaskType.Boundary 
				&& GetMask(pos).type != MaskType.BoundaryFallThrough 
				&& isLevelEditor){

				index = 29;
				
				GameObject newModel = Instantiate(levelEditorModels[index], IndexToWorld(pos), Quaternion.Euler(0,0,0)) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			if(GetMask(pos).isSpawnPoint 
				&& !GetMask(pos).canSpawnIngredients 
				&& !GetMask(pos).canSpawnGobstoppers 
				&& GetMask(pos).canSpawnGobstoppers100 
				&& GetMask(pos).type != MaskType.Boundary 
				&& GetMask(pos).type != MaskType.BoundaryFallThrough 
				&& isLevelEditor){

				index = 30;
				
				GameObject newModel = Instantiate(levelEditorModels[index], IndexToWorld(pos), Quaternion.Euler(0,0,0)) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			if(GetMask(pos).isSpawnPoint 
				&& GetMask(pos).canSpawnCookies 
				&& !GetMask(pos).canSpawnGobstoppers 
				&& !GetMask(pos).canSpawnGobstoppers100 
				&& GetMask(pos).type != MaskType.Boundary 
				&& GetMask(pos).type != MaskType.BoundaryFallThrough 
				&& isLevelEditor){

				index = 31;
				
				GameObject newModel = Instantiate(levelEditorModels[index], IndexToWorld(pos), Quaternion.Euler(0,0,0)) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			if(GetMask(pos).isSpawnPoint 
				&& GetMask(pos).canSpawnEggs 
				&& !GetMask(pos).canSpawnGobstoppers 
				&& !GetMask(pos).canSpawnGobstoppers100 
				&& GetMask(pos).type != MaskType.Boundary 
				&& GetMask(pos).type != MaskType.BoundaryFallThrough 
				&& isLevelEditor){

				index = 32;
				
				GameObject newModel = Instantiate(levelEditorModels[index], IndexToWorld(pos), Quaternion.Euler(0,0,0)) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
			if(GetMask(pos).isSpawnPoint 
				&& GetMask(pos).canSpawnBombs 
				&& !GetMask(pos).canSpawnGobstoppers 
				&& !GetMask(pos).canSpawnGobstoppers100
				&& GetMask(pos).type != MaskType.Boundary 
				&& GetMask(pos).type != MaskType.BoundaryFallThrough 
				&& isLevelEditor){

				index = 33;
				GameObject newModel = Instantiate(levelEditorModels[index], IndexToWorld(pos), Quaternion.Euler(0,0,0)) as GameObject;
				newModel.transform.position = IndexToWorld(pos);
				newModel.transform.parent = GetMask(pos).obj.transform;
			}
		}
		
		/// <summary>
		/// Returns true for Ice, IceJelly1 and IceJelly2. Every other mask type returns false.
		/// </summary>
		public bool IsIce(Int2 pos){
			bool isFound = false;
			switch(GetMask(pos).type){
			case MaskType.Ice:
				isFound = true;
				break;
			case MaskType.IceJelly1:
				isFound = true;
				break;
			case MaskType.IceJelly2:
				isFound = true;
				break;
			default:
				break;
			}
			return isFound;
		}
		
		/// <summary>
		/// Spawns a border model with no extra z offset.
		/// </summary>
		private void SpawnBorderModel(Int2 pos, Int2 parentPos, int index){
			SpawnBorderModel(pos, parentPos, index, 0);
		}
		/// <summary>
		/// Places a border piece at pos but parents it to the mask object at parentPos. It is
		/// therefore removed when parentPos's mask is rebuilt by CreateMaskModel, not when pos's
		/// mask is rebuilt. The piece sits at z + 0.14 plus zOffset.
		/// </summary>
		private void SpawnBorderModel(Int2 pos, Int2 parentPos, int index, float zOffset){
			Quaternion rotation = Quaternion.Euler(90, 90, 270);
			
			Vector3 offset = new Vector3(0, 0, 0.14f + zOffset);
			GameObject gridModel = Instantiate(gridModels2[index], IndexToWorld(pos) + offset, rotation) as GameObject;
			float xScale = 1;
			float vertexScale = 1.0f;
			if(Application.platform == RuntimePlatform.Android)
			{
				vertexScale = 1.01f;
				xScale = 1.01f;
			}
			
			if(isPortrait){
				UI.VertexScale(gridModel.transform, xScale,vertexScale,vertexScale);
			} else {
				// iPhone 4 Scale
				if(screenHeight<=700.0f*uiScale){
					UI.VertexScale(gridModel.transform, xScale,vertexScale,vertexScale*68.0f/74.0f);
				} else {
					UI.VertexScale(gridModel.transform, xScale,vertexScale,vertexScale);
				}
			}

			gridModel.transform.parent = GetMask(parentPos).obj.transform;
		}
		
		// gets the grid cell model index for a given position on the level
		private int GetGridIndex(Int2 pos){
			return 21;//use a single model for grid

		}
		
		/// <summary>
		/// Older border placement. theta is added to the x rotation. In portrait, a theta of ±90
		/// swaps the x and z scale by the cell's aspect ratio, and any other theta uses unit scale.
		/// </summary>
		private void SpawnBorderModelOld(Int2 pos, Int2 parentPos, int index, float theta){
			Quaternion rotation = Quaternion.Euler(theta + 90, 90, 270);
			
			Vector3 offset = new Vector3(0, 0, 0.15f);
			GameObject gridModel = Instantiate(gridModels[index], IndexToWorld(pos) + offset, rotation) as GameObject;

			if(isPortrait){
				if(Mathf.Abs(theta)==90.0f){
					UI.VertexScale(gridModel.transform, cellSize.y/cellSize.x,1,cellSize.x/cellSize.y);
				} else {
					gridModel.transform.localScale = new Vector3(1f,1f,1f);
				}
			} else {
				if(Mathf.Abs(theta)==90.0f){
					// In landscape, the 68/74 squash is applied whatever theta is and whatever the
					// screen height.
					UI.VertexScale(gridModel.transform, 1f, 1f,68.0f/74.0f);
				} else {
					UI.VertexScale(gridModel.transform, 1f, 1f,68.0f/74.0f);
				}
			}

			gridModel.transform.parent = GetMask(parentPos).obj.transform;
		}

	#endregion
		
		#endregion
	}
