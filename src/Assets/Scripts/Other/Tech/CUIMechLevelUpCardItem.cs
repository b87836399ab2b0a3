/*
 * Drives one card tile in a mech level-up list. Awake caches the child widgets. Setting CardID
 * fills the quality, job and type sprites from the character table and works out whether the
 * player owns every composite material the card needs. Setting LV fills the level label and the
 * max-level flag. LoadIcon then loads the portrait, and OnIconLoaded tints it gray unless both
 * flags are true. CardID has to be set before LV and LoadIcon, because both look the card up by
 * m_cardData.m_iCardID.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CUIMechLevelUpCardItem : CUICardItem
{
	/// <summary>
	/// Shared by Selected and CardPairGroup, so whichever setter runs last decides its text.
	/// </summary>
	private UILabel m_lblSelected;

	private bool m_bSelected;
	private bool m_bCardPairGroup;
	private bool m_bMaxLevel;
	/// <summary>
	/// True only when every composite material entry was matched to an owned card or item that is
	/// not already used; read by OnIconLoaded.
	/// </summary>
	private bool m_bHasMaterial;
	private int m_iCharacterType;


	private void Awake()
	{
		// Children are found by fixed names. A missing child makes Find return null and the
		// following member access throws.
		m_goCardSprite = gameObject.transform.Find( "1CardSprite" ).gameObject;
		m_txeCardSprite = gameObject.transform.Find( "1CardSprite" ).GetComponent<UITexture>();
		m_sptQuality = gameObject.transform.Find( "3Quality" ).GetComponent<UISprite>();
		m_tfLV = gameObject.transform.Find( "4LV" );
		m_lblLV = gameObject.transform.Find( "4LV/Text" ).GetComponent<UILabel>();
		m_sptType = gameObject.transform.Find( "5Type" ).GetComponent<UISprite>();
		m_lblSelected = gameObject.transform.Find( "6Selected" ).GetComponent<UILabel>();
		m_sptJob = gameObject.transform.Find( "8Job" ).GetComponent<UISprite>();

		// Created here so the CardID and LV getters can read it before anything is assigned.
		m_cardData = new CCardData();
		m_bSelected = false;
		m_bCardPairGroup = false;
		m_bMaxLevel = false;
		m_bHasMaterial = false;
	}

	public override int CardID
	{
		get
		{
			return m_cardData.m_iCardID;
		}

		set
		{
			m_cardData.m_iCardID = value;
			if( m_cardData.m_iCardID > 0 )
			{
				//set card quality
				m_sptQuality.enabled = true;
				int quality = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iQuality;
				switch( quality )
				{
				case 1:
					{
						m_sptQuality.spriteName = "M07_p3";
					}
					break;

				case 2:
					{
						m_sptQuality.spriteName = "M07_p4";
					}
					break;

				case 3:
					{
						m_sptQuality.spriteName = "M07_p5";
					}
					break;

				case 4:
					{
						m_sptQuality.spriteName = "M07_p6";
					}
					break;

				case 5:
					{
						m_sptQuality.spriteName = "M07_p7";
					}
					break;

				default:
					{
						m_sptQuality.enabled = false;
					}
					break;
				}

				//set card job
				m_sptJob.enabled = true;
				string job = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_sJobTypeString;
				m_sptJob.spriteName = job + "_s";

				//set card type
				m_iCharacterType = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType;
				m_sptType.enabled = true;
				if( CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 1 )
				{
					int iAttribute = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iMainElement;
					switch( iAttribute )
					{
						case 1:
							{
								//EART
								m_sptType.spriteName = "M04_p22";
							}
							break;

						case 2:
							{
								//WIND
								m_sptType.spriteName = "M04_p21";
							}
							break;

						case 3:
							{
								//FIRE
								m_sptType.spriteName = "M04_p20";
							}
							break;
					}
				}
				// for pilot
				else if( CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 2 )
				{
					m_sptType.spriteName = "M04_p25";
				}

				//check has material or not
				CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
				// The composite table lookup throws KeyNotFoundException for a card with no
				// recipe; the catch treats that as lacking materials.
				try
				{
					List<CompositeMaterial> materialList = CDaemon<CommonData>.Instance.m_pCompositeTable.m_mapEntry[m_cardData.m_iCardID].m_materialList;
					List<CMaterialData> hadMaterialList = new List<CMaterialData>();
					// Builds one CMaterialData per recipe entry, whether or not it was found, so
					// the count check below sees every entry.
					for( int i = 0; i < materialList.Count; ++i )
					{
						CMaterialData materialData = new CMaterialData();
						materialData.m_bHasMaterial = false;

						// Material type 1 is a card in the album. Matches skip the card being
						// upgraded (same UUID), cards sitting in a pair group and cards already
						// claimed by an earlier entry. The first card that passes all three tests
						// is taken.
						if( materialList[i].m_iMaterialType == 1 )
						{
							foreach( KeyValuePair<string, CCard> materialCard in mainPlayer.m_CardAlbum )
							{
								if( materialCard.Value.infoID == materialList[i].m_iMaterialID )
								{
									if( materialCard.Value.uuid == m_cardData.m_sUUID ) continue;

									//check material is paired
									bool bMaterialPairing = false;
									// The pair slot checked depends on the material card's own
									// character type: robotCard for type 1, pilotCard for type 2.
									foreach( KeyValuePair<int, CPairRobotInfo> pairGroupMember in mainPlayer.m_CardPairGroup )
									{
										if( CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[materialCard.Value.infoID].m_iCharacterType == 1 )
										{
											if( pairGroupMember.Value.robotCard == materialCard.Value.uuid )
											{
												bMaterialPairing = true;
												break;
											}
										}
										else if( CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[materialCard.Value.infoID].m_iCharacterType == 2 )
										{
											if( pairGroupMember.Value.pilotCard == materialCard.Value.uuid )
											{
												bMaterialPairing = true;
												break;
											}
										}
									}
									if( bMaterialPairing == true )
									{
										continue;
									}

									//avoid identity cards occur when same cards:
									//CardBag contains N cards but CUIMechGridItem only show 1
									bool bOccuredBefore = false;
									// Example: a recipe needs card X twice and the album holds
									// UUIDs a and b. The first entry takes a; the second sees a
									// here and moves on to b. If only a exists, the second entry
									// stays unmatched.
									for( int occurIndex = 0; occurIndex < hadMaterialList.Count; ++occurIndex )
									{
										if( materialCard.Value.uuid == hadMaterialList[occurIndex].m_cardData.m_sUUID )
										{
											bOccuredBefore = true;
											break;
										}
									}
									if( !bOccuredBefore )
									{
										materialData.m_bHasMaterial = true;
										materialData.m_cardData.m_sUUID = materialCard.Value.uuid;
										materialData.m_cardData.m_iCardID = materialCard.Value.infoID;
										materialData.m_cardData.m_iLV = materialCard.Value.level;
										materialData.m_cardData.m_iExp = materialCard.Value.experience;
										materialData.m_cardData.m_iSkillLV = materialCard.Value.skillLevel;
										break;
									}
								}
							}
						}
						else if( materialList[i].m_iMaterialType == 2 )
						{
							foreach( KeyValuePair<ulong, CItem> item in mainPlayer.m_ItemBag )
							{
								if( item.Value.itemID == materialList[i].m_iMaterialID )
								{
									//avoid identity cards occur when same cards:
									//CardBag contains N cards but CUIMechGridItem only show 1
									bool bOccuredBefore = false;
									for( int occurIndex = 0; occurIndex < hadMaterialList.Count; ++occurIndex )
									{
										if( item.Value.serialID == hadMaterialList[occurIndex].m_itemData.m_ulSerialID )
										{
											bOccuredBefore = true;
											break;
										}
									}
									if( !bOccuredBefore )
									{
										materialData.m_bHasMaterial = true;
										materialData.m_itemData.m_ulSerialID = item.Value.serialID;
										materialData.m_itemData.m_iItemID = item.Value.itemID;
										materialData.m_itemData.m_iAmount = item.Value.amount;
										materialData.m_itemData.m_iNowType = item.Value.nowType;
										break;
									}
								}
							}
						}

						hadMaterialList.Add( materialData );
					}

					// Starts true and is cleared by any unmatched entry, so an empty recipe counts
					// as having all materials.
					m_bHasMaterial = true;
					for( int hasIndex = 0; hasIndex < hadMaterialList.Count; ++hasIndex )
					{
						if( hadMaterialList[hasIndex].m_bHasMaterial == false )
						{
							m_bHasMaterial = false;
							break;
						}
					}

					for( int i = 0; i < hadMaterialList.Count; ++i )
					{
						hadMaterialList[i].m_cardData = null;
						hadMaterialList[i].m_itemData = null;
					}
					hadMaterialList.Clear();
					hadMaterialList = null;
				}
				catch( KeyNotFoundException exception )
				{
					Debug.LogException( exception );
					m_bHasMaterial = false;
				}
			}
			else
			{
				// An ID of zero or less hides the portrait and every badge sprite.
				m_goCardSprite.SetActive( false );
				m_sptQuality.enabled = false;
				m_sptType.enabled = false;
				m_sptJob.enabled = false;
			}
		}
	}

	public override int LV
	{
		get
		{
			return m_cardData.m_iLV;
		}

		set
		{
			m_cardData.m_iLV = value;
			// A level of zero or less only hides the level label and leaves m_bMaxLevel as it was.
			if( m_cardData.m_iLV > 0 )
			{
				if( CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 1 )
				{
					m_tfLV.gameObject.SetActive( true );
					// Below the table maximum, the UIContent(5007) format string gets the level as
					// argument {0}. At or above the maximum, the fixed text 5021 is shown and the
					// card counts as max level.
					if( m_cardData.m_iLV < CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iMaxLevel )
					{
						m_bMaxLevel = false;
						StringBuilder builder = new StringBuilder();
						builder.AppendFormat( CDaemon<CommonData>.Instance.UIContent( 5007 ), m_cardData.m_iLV );
						m_lblLV.text = builder.ToString();
					}
					else
					{
						m_bMaxLevel = true;
						m_lblLV.text = CDaemon<CommonData>.Instance.UIContent( 5021 );
					}
				}
				else
				{
					// Cards other than type 1 show no level and always count as max level, so for
					// them only materials decide the gray tint.
					m_tfLV.gameObject.SetActive( false );
					m_bMaxLevel = true;
				}
			}
			else
			{
				m_tfLV.gameObject.SetActive( false );
			}
		}
	}

	public bool Selected
	{
		get
		{
			return m_bSelected;
		}

		set
		{
			m_bSelected = value;
			if( m_bSelected )
			{
				// Writes the same label as CardPairGroup. Setting either property to false clears
				// the text even while the other is still true.
				m_lblSelected.text = CDaemon<CommonData>.Instance.UIContent( 5008 );
			}
			else
			{
				m_lblSelected.text = string.Empty;
			}
		}
	}

	public bool CardPairGroup
	{
		get
		{
			return m_bCardPairGroup;
		}

		set
		{
			m_bCardPairGroup = value;
			if( m_bCardPairGroup )
			{
				m_lblSelected.text = CDaemon<CommonData>.Instance.UIContent( 7012 );
			}
			else
			{
				m_lblSelected.text = string.Empty;
			}
		}
	}

	public int CharacterType
	{
		get
		{
			return m_iCharacterType;
		}
	}

	public bool IsMaxLevel
	{
		get
		{
			return m_bMaxLevel;
		}
	}

	public bool hasMaterial
	{
		get
		{
			return m_bHasMaterial;
		}
	}

	public override void LoadIcon()
	{
		m_goCardSprite.SetActive( true );
		// Each call adds another loader component to the portrait object. The icon ID is the
		// table's icon name plus "_H".
		UIIconTextureLoader loader = m_goCardSprite.AddComponent<UIIconTextureLoader>();
		loader.OnIconLoaded = OnIconLoaded;
		StringBuilder builder = new StringBuilder();
		builder.AppendFormat( "{0}_H", CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_sIcon );
		loader.UIIconID = builder.ToString();
		builder = null;
	}

	private void OnIconLoaded( UIIconTextureLoader sender )
	{
		// The flags are read when loading finishes, not when LoadIcon was called. The color is set
		// only to gray here and never back, so a tile that was grayed once stays gray.
		sender.transform.localScale = new Vector3( 95f, 95f, 1f );

		if( !m_bMaxLevel || !m_bHasMaterial )
		{
			m_txeCardSprite.color = Color.gray;
		}
	}

	private void OnDestroy()
	{
		m_lblSelected = null;
		// Runs when Unity destroys the tile, after the label reference has been dropped.
		MRelease.ClearAllObjectPoint( this );
	}
}
