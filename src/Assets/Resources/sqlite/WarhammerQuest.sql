-- The game database, built into Resources/sqlite/WarhammerQuest.bytes at build time (sqlite3).
-- One table for each table the code reads, with the columns it names. Rows are the fewest the jobs need.

CREATE TABLE Abilities (
	id INTEGER NOT NULL DEFAULT 0,
	talent_id INTEGER NOT NULL DEFAULT 0,
	display_name TEXT NOT NULL DEFAULT '',
	type_description TEXT NOT NULL DEFAULT '',
	icon_id INTEGER NOT NULL DEFAULT 0,
	level_min INTEGER NOT NULL DEFAULT 0,
	level_max INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Blueprints (
	tileset_id INTEGER NOT NULL DEFAULT 0,
	tiletype_id INTEGER NOT NULL DEFAULT 0,
	filename TEXT NOT NULL DEFAULT ''
);

-- wounds, attacks and ranged_attacks may hold dice strings (e.g. '1D6') for monsters
CREATE TABLE CharacterSheets (
	id INTEGER NOT NULL DEFAULT 0,
	display_name TEXT NOT NULL DEFAULT '',
	kit_name TEXT NOT NULL DEFAULT '',
	race_id INTEGER NOT NULL DEFAULT 0,
	gold INTEGER NOT NULL DEFAULT 0,
	xp INTEGER NOT NULL DEFAULT 0,
	ui_portrait INTEGER NOT NULL DEFAULT 0,
	healthbar_id INTEGER NOT NULL DEFAULT 0,
	move INTEGER NOT NULL DEFAULT 0,
	weapon_skill INTEGER NOT NULL DEFAULT 0,
	ballistic_skill INTEGER NOT NULL DEFAULT 0,
	strength INTEGER NOT NULL DEFAULT 0,
	damage_dice INTEGER NOT NULL DEFAULT 0,
	toughness INTEGER NOT NULL DEFAULT 0,
	wounds INTEGER NOT NULL DEFAULT 0,
	initiative INTEGER NOT NULL DEFAULT 0,
	attacks INTEGER NOT NULL DEFAULT 0,
	luck INTEGER NOT NULL DEFAULT 0,
	willpower INTEGER NOT NULL DEFAULT 0,
	wisdom INTEGER NOT NULL DEFAULT 0,
	escape_pinning INTEGER NOT NULL DEFAULT 0,
	ranged_attacks INTEGER NOT NULL DEFAULT 0,
	hit_modifier INTEGER NOT NULL DEFAULT 0,
	ranged_hit_modifier INTEGER NOT NULL DEFAULT 0,
	base_damage INTEGER NOT NULL DEFAULT 0,
	is_enemy INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Denizen (
	id INTEGER NOT NULL DEFAULT 0,
	display_name TEXT NOT NULL DEFAULT ''
);

CREATE TABLE EnemyNames (
	name TEXT NOT NULL DEFAULT '',
	race_id INTEGER NOT NULL DEFAULT 0
);

-- event_type names the event class; p1..p20 are its parameters
CREATE TABLE Events (
	id INTEGER NOT NULL DEFAULT 0,
	event_type TEXT NOT NULL DEFAULT '',
	event_category INTEGER NOT NULL DEFAULT 0,
	is_random_event_chain_start INTEGER NOT NULL DEFAULT 0,
	p1 TEXT NOT NULL DEFAULT '',
	p2 TEXT NOT NULL DEFAULT '',
	p3 TEXT NOT NULL DEFAULT '',
	p4 TEXT NOT NULL DEFAULT '',
	p5 TEXT NOT NULL DEFAULT '',
	p6 TEXT NOT NULL DEFAULT '',
	p7 TEXT NOT NULL DEFAULT '',
	p8 TEXT NOT NULL DEFAULT '',
	p9 TEXT NOT NULL DEFAULT '',
	p10 TEXT NOT NULL DEFAULT '',
	p11 TEXT NOT NULL DEFAULT '',
	p12 TEXT NOT NULL DEFAULT '',
	p13 TEXT NOT NULL DEFAULT '',
	p14 TEXT NOT NULL DEFAULT '',
	p15 TEXT NOT NULL DEFAULT '',
	p16 TEXT NOT NULL DEFAULT '',
	p17 TEXT NOT NULL DEFAULT '',
	p18 TEXT NOT NULL DEFAULT '',
	p19 TEXT NOT NULL DEFAULT '',
	p20 TEXT NOT NULL DEFAULT ''
);

CREATE TABLE ExpansionPacks (
	id INTEGER NOT NULL DEFAULT 0,
	name TEXT NOT NULL DEFAULT '',
	store_kit_token TEXT NOT NULL DEFAULT '',
	expansion_type_id INTEGER NOT NULL DEFAULT 0,
	expansion_info TEXT NOT NULL DEFAULT '',
	basic_description TEXT NOT NULL DEFAULT '',
	added_in_update INTEGER NOT NULL DEFAULT 0,
	image_id INTEGER NOT NULL DEFAULT 0,
	subtitle TEXT NOT NULL DEFAULT '',
	description_a TEXT NOT NULL DEFAULT '',
	description_b TEXT NOT NULL DEFAULT '',
	description_c TEXT NOT NULL DEFAULT '',
	promo_image_id INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE ExpansionPackTypes (
	id INTEGER NOT NULL DEFAULT 0,
	display_name TEXT NOT NULL DEFAULT '',
	is_consumable INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Healthbars (
	id INTEGER NOT NULL DEFAULT 0,
	angle REAL NOT NULL DEFAULT 0,
	bar_speed REAL NOT NULL DEFAULT 0,
	colour TEXT NOT NULL DEFAULT '',
	decrease_colour TEXT NOT NULL DEFAULT '',
	increase_colour TEXT NOT NULL DEFAULT '',
	distance REAL NOT NULL DEFAULT 0,
	effect_template TEXT NOT NULL DEFAULT '',
	pause_length REAL NOT NULL DEFAULT 0,
	thickness REAL NOT NULL DEFAULT 0
);

CREATE TABLE HeroNames (
	name TEXT NOT NULL DEFAULT '',
	hero_type_id INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE HeroTypes (
	id INTEGER NOT NULL DEFAULT 0,
	name TEXT NOT NULL DEFAULT '',
	architype TEXT NOT NULL DEFAULT '',
	description TEXT NOT NULL DEFAULT '',
	raceID INTEGER NOT NULL DEFAULT 0,
	csID INTEGER NOT NULL DEFAULT 0,
	character_icon_id INTEGER NOT NULL DEFAULT 0,
	character_icon_big_id INTEGER NOT NULL DEFAULT 0,
	character_icon_disabled_id INTEGER NOT NULL DEFAULT 0
);

-- image id -> image file name (Database.getItem(eWQTableImage, id))
CREATE TABLE Images (
	id INTEGER NOT NULL DEFAULT 0,
	filename TEXT NOT NULL DEFAULT ''
);

-- id is WQEquipType, item_slot_id and item_slot_extra_id are WQItemSlot
CREATE TABLE ItemEquippableTypes (
	id INTEGER NOT NULL DEFAULT 0,
	name TEXT NOT NULL DEFAULT '',
	attachment_node TEXT NOT NULL DEFAULT '',
	item_slot_id INTEGER NOT NULL DEFAULT 0,
	item_slot_extra_id INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE ItemQuality (
	id INTEGER NOT NULL DEFAULT 0,
	name TEXT NOT NULL DEFAULT ''
);

-- ItemManager reads 'SELECT * FROM Items JOIN linkItemCanEquip' by position (item_id at 27, hero_type_id at 28): Items keeps exactly 27 columns
CREATE TABLE Items (
	id INTEGER NOT NULL DEFAULT 0,
	name TEXT NOT NULL DEFAULT '',
	display_name TEXT NOT NULL DEFAULT '',
	description TEXT NOT NULL DEFAULT '',
	rp_description TEXT NOT NULL DEFAULT '',
	mesh_name TEXT NOT NULL DEFAULT '',
	gold INTEGER NOT NULL DEFAULT 0,
	gold_sell_value INTEGER NOT NULL DEFAULT 0,
	uses_size_max INTEGER NOT NULL DEFAULT 0,
	chance_to_spoil TEXT NOT NULL DEFAULT '',
	can_have_runes INTEGER NOT NULL DEFAULT 0,
	is_consumed INTEGER NOT NULL DEFAULT 0,
	is_vendor_item INTEGER NOT NULL DEFAULT 0,
	is_unique INTEGER NOT NULL DEFAULT 0,
	mesh_reflectivity INTEGER NOT NULL DEFAULT 0,
	icon_id INTEGER NOT NULL DEFAULT 0,
	equip_type_id INTEGER NOT NULL DEFAULT 0,
	item_quality_id INTEGER NOT NULL DEFAULT 0,
	is_trashable INTEGER NOT NULL DEFAULT 0,
	is_legendary INTEGER NOT NULL DEFAULT 0,
	is_loot INTEGER NOT NULL DEFAULT 0,
	is_quest_reward INTEGER NOT NULL DEFAULT 0,
	spare_1 INTEGER NOT NULL DEFAULT 0,
	spare_2 INTEGER NOT NULL DEFAULT 0,
	spare_3 INTEGER NOT NULL DEFAULT 0,
	spare_4 INTEGER NOT NULL DEFAULT 0,
	spare_5 INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE JournalContents (
	id INTEGER NOT NULL DEFAULT 0,
	parent_id INTEGER NOT NULL DEFAULT 0,
	page_id INTEGER NOT NULL DEFAULT 0,
	display_name TEXT NOT NULL DEFAULT '',
	subpage_order INTEGER NOT NULL DEFAULT 0,
	auto_award INTEGER NOT NULL DEFAULT 0,
	track_progress INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE JournalPages (
	id INTEGER NOT NULL DEFAULT 0,
	page_type INTEGER NOT NULL DEFAULT 0,
	character_sheet_id INTEGER NOT NULL DEFAULT 0,
	talent_id INTEGER NOT NULL DEFAULT 0,
	journal_entry TEXT NOT NULL DEFAULT ''
);

CREATE TABLE Levels (
	id INTEGER NOT NULL DEFAULT 0,
	xp_to_next INTEGER NOT NULL DEFAULT 0,
	gold_required INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE MapLocation (
	id INTEGER NOT NULL DEFAULT 0,
	Type INTEGER NOT NULL DEFAULT 0,
	map_region_id INTEGER NOT NULL DEFAULT 0,
	display_name TEXT NOT NULL DEFAULT '',
	event_on_arrival INTEGER NOT NULL DEFAULT 0,
	x REAL NOT NULL DEFAULT 0,
	y REAL NOT NULL DEFAULT 0,
	reveal_texture TEXT NOT NULL DEFAULT '',
	reveal_size_x INTEGER NOT NULL DEFAULT 0,
	video_intro TEXT NOT NULL DEFAULT '',
	video_background TEXT NOT NULL DEFAULT ''
);

CREATE TABLE MapLocationTypes (
	ID INTEGER NOT NULL DEFAULT 0,
	name TEXT NOT NULL DEFAULT '',
	icon INTEGER NOT NULL DEFAULT 0,
	isSettlement INTEGER NOT NULL DEFAULT 0,
	isEventSpawner INTEGER NOT NULL DEFAULT 0,
	isDungeon INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE MapRegion (
	id INTEGER NOT NULL DEFAULT 0,
	name TEXT NOT NULL DEFAULT ''
);

-- count_N are dice strings; an empty count_N ends the group list
CREATE TABLE MonsterTable (
	id INTEGER NOT NULL DEFAULT 0,
	level INTEGER NOT NULL DEFAULT 0,
	is_objective INTEGER NOT NULL DEFAULT 0,
	renamable_count INTEGER NOT NULL DEFAULT 0,
	denizens_id INTEGER NOT NULL DEFAULT 0,
	filter TEXT NOT NULL DEFAULT '',
	name TEXT NOT NULL DEFAULT '',
	csid_1 INTEGER NOT NULL DEFAULT 0,
	count_1 TEXT NOT NULL DEFAULT '',
	name_1 TEXT NOT NULL DEFAULT '',
	csid_2 INTEGER NOT NULL DEFAULT 0,
	count_2 TEXT NOT NULL DEFAULT '',
	name_2 TEXT NOT NULL DEFAULT '',
	csid_3 INTEGER NOT NULL DEFAULT 0,
	count_3 TEXT NOT NULL DEFAULT '',
	name_3 TEXT NOT NULL DEFAULT '',
	csid_4 INTEGER NOT NULL DEFAULT 0,
	count_4 TEXT NOT NULL DEFAULT '',
	name_4 TEXT NOT NULL DEFAULT '',
	csid_5 INTEGER NOT NULL DEFAULT 0,
	count_5 TEXT NOT NULL DEFAULT '',
	name_5 TEXT NOT NULL DEFAULT ''
);

CREATE TABLE MonsterTableStirland (
	id INTEGER NOT NULL DEFAULT 0,
	level INTEGER NOT NULL DEFAULT 0,
	is_objective INTEGER NOT NULL DEFAULT 0,
	renamable_count INTEGER NOT NULL DEFAULT 0,
	denizens_id INTEGER NOT NULL DEFAULT 0,
	filter TEXT NOT NULL DEFAULT '',
	name TEXT NOT NULL DEFAULT '',
	csid_1 INTEGER NOT NULL DEFAULT 0,
	count_1 TEXT NOT NULL DEFAULT '',
	name_1 TEXT NOT NULL DEFAULT '',
	csid_2 INTEGER NOT NULL DEFAULT 0,
	count_2 TEXT NOT NULL DEFAULT '',
	name_2 TEXT NOT NULL DEFAULT '',
	csid_3 INTEGER NOT NULL DEFAULT 0,
	count_3 TEXT NOT NULL DEFAULT '',
	name_3 TEXT NOT NULL DEFAULT '',
	csid_4 INTEGER NOT NULL DEFAULT 0,
	count_4 TEXT NOT NULL DEFAULT '',
	name_4 TEXT NOT NULL DEFAULT '',
	csid_5 INTEGER NOT NULL DEFAULT 0,
	count_5 TEXT NOT NULL DEFAULT '',
	name_5 TEXT NOT NULL DEFAULT ''
);

CREATE TABLE MonsterTableAverland (
	id INTEGER NOT NULL DEFAULT 0,
	level INTEGER NOT NULL DEFAULT 0,
	is_objective INTEGER NOT NULL DEFAULT 0,
	renamable_count INTEGER NOT NULL DEFAULT 0,
	denizens_id INTEGER NOT NULL DEFAULT 0,
	filter TEXT NOT NULL DEFAULT '',
	name TEXT NOT NULL DEFAULT '',
	csid_1 INTEGER NOT NULL DEFAULT 0,
	count_1 TEXT NOT NULL DEFAULT '',
	name_1 TEXT NOT NULL DEFAULT '',
	csid_2 INTEGER NOT NULL DEFAULT 0,
	count_2 TEXT NOT NULL DEFAULT '',
	name_2 TEXT NOT NULL DEFAULT '',
	csid_3 INTEGER NOT NULL DEFAULT 0,
	count_3 TEXT NOT NULL DEFAULT '',
	name_3 TEXT NOT NULL DEFAULT '',
	csid_4 INTEGER NOT NULL DEFAULT 0,
	count_4 TEXT NOT NULL DEFAULT '',
	name_4 TEXT NOT NULL DEFAULT '',
	csid_5 INTEGER NOT NULL DEFAULT 0,
	count_5 TEXT NOT NULL DEFAULT '',
	name_5 TEXT NOT NULL DEFAULT ''
);

CREATE TABLE MonsterTableReikland (
	id INTEGER NOT NULL DEFAULT 0,
	level INTEGER NOT NULL DEFAULT 0,
	is_objective INTEGER NOT NULL DEFAULT 0,
	renamable_count INTEGER NOT NULL DEFAULT 0,
	denizens_id INTEGER NOT NULL DEFAULT 0,
	filter TEXT NOT NULL DEFAULT '',
	name TEXT NOT NULL DEFAULT '',
	csid_1 INTEGER NOT NULL DEFAULT 0,
	count_1 TEXT NOT NULL DEFAULT '',
	name_1 TEXT NOT NULL DEFAULT '',
	csid_2 INTEGER NOT NULL DEFAULT 0,
	count_2 TEXT NOT NULL DEFAULT '',
	name_2 TEXT NOT NULL DEFAULT '',
	csid_3 INTEGER NOT NULL DEFAULT 0,
	count_3 TEXT NOT NULL DEFAULT '',
	name_3 TEXT NOT NULL DEFAULT '',
	csid_4 INTEGER NOT NULL DEFAULT 0,
	count_4 TEXT NOT NULL DEFAULT '',
	name_4 TEXT NOT NULL DEFAULT '',
	csid_5 INTEGER NOT NULL DEFAULT 0,
	count_5 TEXT NOT NULL DEFAULT '',
	name_5 TEXT NOT NULL DEFAULT ''
);

CREATE TABLE MonsterTableUndead (
	id INTEGER NOT NULL DEFAULT 0,
	level INTEGER NOT NULL DEFAULT 0,
	is_objective INTEGER NOT NULL DEFAULT 0,
	renamable_count INTEGER NOT NULL DEFAULT 0,
	denizens_id INTEGER NOT NULL DEFAULT 0,
	filter TEXT NOT NULL DEFAULT '',
	name TEXT NOT NULL DEFAULT '',
	csid_1 INTEGER NOT NULL DEFAULT 0,
	count_1 TEXT NOT NULL DEFAULT '',
	name_1 TEXT NOT NULL DEFAULT '',
	csid_2 INTEGER NOT NULL DEFAULT 0,
	count_2 TEXT NOT NULL DEFAULT '',
	name_2 TEXT NOT NULL DEFAULT '',
	csid_3 INTEGER NOT NULL DEFAULT 0,
	count_3 TEXT NOT NULL DEFAULT '',
	name_3 TEXT NOT NULL DEFAULT '',
	csid_4 INTEGER NOT NULL DEFAULT 0,
	count_4 TEXT NOT NULL DEFAULT '',
	name_4 TEXT NOT NULL DEFAULT '',
	csid_5 INTEGER NOT NULL DEFAULT 0,
	count_5 TEXT NOT NULL DEFAULT '',
	name_5 TEXT NOT NULL DEFAULT ''
);

CREATE TABLE NewContentFlashersIconID (
	content_type INTEGER NOT NULL DEFAULT 0,
	icon_id INTEGER NOT NULL DEFAULT 0,
	added_in INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE PersonalGoals (
	id INTEGER NOT NULL DEFAULT 0,
	event_type INTEGER NOT NULL DEFAULT 0,
	custom_data TEXT NOT NULL DEFAULT ''
);

CREATE TABLE PersonalGoalList (
	warrior_type_id INTEGER NOT NULL DEFAULT 0,
	order_index INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Quests (
	id INTEGER NOT NULL DEFAULT 0,
	display_name TEXT NOT NULL DEFAULT '',
	map_location_id INTEGER NOT NULL DEFAULT 0,
	associated_settlement_id INTEGER NOT NULL DEFAULT 0,
	minimum_level INTEGER NOT NULL DEFAULT 0,
	dungeon_generator TEXT NOT NULL DEFAULT '',
	quest_tier INTEGER NOT NULL DEFAULT 0,
	give_quest_event_id INTEGER NOT NULL DEFAULT 0,
	quest_prerequisite TEXT NOT NULL DEFAULT ''
);

CREATE TABLE QuestsBlack (
	region_id INTEGER NOT NULL DEFAULT 0,
	location_id INTEGER NOT NULL DEFAULT 0,
	associated_settlement_id INTEGER NOT NULL DEFAULT 0,
	name TEXT NOT NULL DEFAULT '',
	intro_event_id INTEGER NOT NULL DEFAULT 0,
	minimum_level INTEGER NOT NULL DEFAULT 0,
	dungeon_generator TEXT NOT NULL DEFAULT ''
);

CREATE TABLE RollConditions (
	id INTEGER NOT NULL DEFAULT 0,
	roll TEXT NOT NULL DEFAULT '',
	time INTEGER NOT NULL DEFAULT 0,
	action_text TEXT NOT NULL DEFAULT '',
	result_1 INTEGER NOT NULL DEFAULT 0,
	result_2 INTEGER NOT NULL DEFAULT 0,
	result_3 INTEGER NOT NULL DEFAULT 0,
	result_4 INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE SettlementLocation (
	id INTEGER NOT NULL DEFAULT 0,
	name TEXT NOT NULL DEFAULT '',
	display_name TEXT NOT NULL DEFAULT '',
	filter TEXT NOT NULL DEFAULT ''
);

-- every column but id and new_skill is a dice string
CREATE TABLE StatUp (
	id INTEGER NOT NULL DEFAULT 0,
	new_skill INTEGER NOT NULL DEFAULT 0,
	power_store TEXT NOT NULL DEFAULT '',
	movement TEXT NOT NULL DEFAULT '',
	weapon_skill TEXT NOT NULL DEFAULT '',
	ballistic_skill TEXT NOT NULL DEFAULT '',
	strength TEXT NOT NULL DEFAULT '',
	damage_dice TEXT NOT NULL DEFAULT '',
	toughness TEXT NOT NULL DEFAULT '',
	wounds TEXT NOT NULL DEFAULT '',
	initiative TEXT NOT NULL DEFAULT '',
	attack TEXT NOT NULL DEFAULT '',
	attack_ranged TEXT NOT NULL DEFAULT '',
	luck TEXT NOT NULL DEFAULT '',
	willpower TEXT NOT NULL DEFAULT '',
	pinning TEXT NOT NULL DEFAULT '',
	wisdom TEXT NOT NULL DEFAULT ''
);

-- base_talent_name names the talent class; p1..p30 are its parameters
CREATE TABLE Talents (
	id INTEGER NOT NULL DEFAULT 0,
	base_talent_name TEXT NOT NULL DEFAULT '',
	display_name TEXT NOT NULL DEFAULT '',
	description TEXT NOT NULL DEFAULT '',
	rp_description TEXT NOT NULL DEFAULT '',
	iconID INTEGER NOT NULL DEFAULT 0,
	talent_category_id INTEGER NOT NULL DEFAULT 0,
	p1 TEXT NOT NULL DEFAULT '',
	p2 TEXT NOT NULL DEFAULT '',
	p3 TEXT NOT NULL DEFAULT '',
	p4 TEXT NOT NULL DEFAULT '',
	p5 TEXT NOT NULL DEFAULT '',
	p6 TEXT NOT NULL DEFAULT '',
	p7 TEXT NOT NULL DEFAULT '',
	p8 TEXT NOT NULL DEFAULT '',
	p9 TEXT NOT NULL DEFAULT '',
	p10 TEXT NOT NULL DEFAULT '',
	p11 TEXT NOT NULL DEFAULT '',
	p12 TEXT NOT NULL DEFAULT '',
	p13 TEXT NOT NULL DEFAULT '',
	p14 TEXT NOT NULL DEFAULT '',
	p15 TEXT NOT NULL DEFAULT '',
	p16 TEXT NOT NULL DEFAULT '',
	p17 TEXT NOT NULL DEFAULT '',
	p18 TEXT NOT NULL DEFAULT '',
	p19 TEXT NOT NULL DEFAULT '',
	p20 TEXT NOT NULL DEFAULT '',
	p21 TEXT NOT NULL DEFAULT '',
	p22 TEXT NOT NULL DEFAULT '',
	p23 TEXT NOT NULL DEFAULT '',
	p24 TEXT NOT NULL DEFAULT '',
	p25 TEXT NOT NULL DEFAULT '',
	p26 TEXT NOT NULL DEFAULT '',
	p27 TEXT NOT NULL DEFAULT '',
	p28 TEXT NOT NULL DEFAULT '',
	p29 TEXT NOT NULL DEFAULT '',
	p30 TEXT NOT NULL DEFAULT ''
);

CREATE TABLE TileSets (
	id INTEGER NOT NULL DEFAULT 0,
	backing_texture_name TEXT NOT NULL DEFAULT ''
);

CREATE TABLE Tips (
	tip TEXT NOT NULL DEFAULT ''
);

CREATE TABLE Tutorials (
	ID INTEGER NOT NULL DEFAULT 0,
	display_text TEXT NOT NULL DEFAULT '',
	chained_tutorial INTEGER NOT NULL DEFAULT 0,
	dismiss_condition INTEGER NOT NULL DEFAULT 0,
	time_limit REAL NOT NULL DEFAULT 0,
	show_in_portrait INTEGER NOT NULL DEFAULT 0,
	update_in_portrait INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE UniqueEnemyTypesAchievement (
	CSID INTEGER NOT NULL DEFAULT 0,
	race_id INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Vendors (
	id INTEGER NOT NULL DEFAULT 0,
	name TEXT NOT NULL DEFAULT '',
	display_name TEXT NOT NULL DEFAULT '',
	has_healing_green INTEGER NOT NULL DEFAULT 0,
	has_healing_blue INTEGER NOT NULL DEFAULT 0,
	has_healing_orange INTEGER NOT NULL DEFAULT 0,
	has_weapons_green INTEGER NOT NULL DEFAULT 0,
	has_weapons_blue INTEGER NOT NULL DEFAULT 0,
	has_weapons_orange INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkAbilitiesTrainer (
	ability_id INTEGER NOT NULL DEFAULT 0,
	character_id INTEGER NOT NULL DEFAULT 0,
	weight INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkAbilityUpgrades (
	csid INTEGER NOT NULL DEFAULT 0,
	level INTEGER NOT NULL DEFAULT 0,
	old_ability_id INTEGER NOT NULL DEFAULT 0,
	new_ability_id INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkCharacterStatUp (
	character_id INTEGER NOT NULL DEFAULT 0,
	level INTEGER NOT NULL DEFAULT 0,
	stat_up_id INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkCharacterTalent (
	character_id INTEGER NOT NULL DEFAULT 0,
	talent_id INTEGER NOT NULL DEFAULT 0,
	use_weighting INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkItemCanEquip (
	item_id INTEGER NOT NULL DEFAULT 0,
	hero_type_id INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkItemTalent (
	item_id INTEGER NOT NULL DEFAULT 0,
	talent_id INTEGER NOT NULL DEFAULT 0,
	talent_group INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkItemVendor (
	item_id INTEGER NOT NULL DEFAULT 0,
	vendor_id INTEGER NOT NULL DEFAULT 0,
	item_count INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkLocationNetwork (
	start_location_id INTEGER NOT NULL DEFAULT 0,
	end_location_id INTEGER NOT NULL DEFAULT 0,
	distance INTEGER NOT NULL DEFAULT 0,
	spline_point_1 TEXT NOT NULL DEFAULT '',
	spline_point_2 TEXT NOT NULL DEFAULT '',
	spline_point_3 TEXT NOT NULL DEFAULT '',
	spline_point_4 TEXT NOT NULL DEFAULT '',
	spline_point_5 TEXT NOT NULL DEFAULT '',
	spline_point_6 TEXT NOT NULL DEFAULT '',
	spline_point_7 TEXT NOT NULL DEFAULT '',
	spline_point_8 TEXT NOT NULL DEFAULT '',
	spline_point_9 TEXT NOT NULL DEFAULT '',
	spline_point_10 TEXT NOT NULL DEFAULT ''
);

CREATE TABLE linkSettlementVendor (
	settlement_id INTEGER NOT NULL DEFAULT 0,
	vendor_id INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkTalentDependencies (
	talent_id INTEGER NOT NULL DEFAULT 0,
	dependent_talent_id INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkTalentJournalOverride (
	talent_id INTEGER NOT NULL DEFAULT 0,
	override_talent_id INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkTalentMetadata (
	talent_id INTEGER NOT NULL DEFAULT 0,
	magic_type INTEGER NOT NULL DEFAULT 0,
	one_time_use INTEGER NOT NULL DEFAULT 0,
	mana_cost INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE linkWarriorMesh (
	item_id INTEGER NOT NULL DEFAULT 0,
	warrior_id INTEGER NOT NULL DEFAULT 0,
	mesh_name TEXT NOT NULL DEFAULT '',
	mesh_name_2 TEXT NOT NULL DEFAULT '',
	mesh_tint TEXT NOT NULL DEFAULT '',
	mesh_reflectivity REAL NOT NULL DEFAULT 0
);

-- Rows the start reads

INSERT INTO ItemEquippableTypes (id, name, attachment_node, item_slot_id, item_slot_extra_id) VALUES
	(0, 'None', '', 0, 0),
	(1, 'One-handed weapon', 'hand_right', 1, 0),
	(2, 'Two-handed weapon', 'hand_right', 1, 9),
	(3, 'Off-hand', 'hand_left', 9, 0),
	(4, 'Ranged weapon', 'back', 2, 0),
	(5, 'Ammunition', 'hip', 3, 0),
	(6, 'Armour', '', 4, 0),
	(7, 'Helmet', 'head', 6, 0),
	(8, 'Shield', 'hand_left', 9, 0),
	(9, 'Boots', '', 7, 0),
	(10, 'Gloves', '', 5, 0),
	(11, 'Staff', 'hand_right', 1, 0),
	(12, 'Accessory', '', 8, 0),
	(13, 'Consumable', '', 0, 0),
	(14, 'Large shield', 'hand_left', 10, 0);

INSERT INTO ItemQuality (id, name) VALUES
	(0, 'None'),
	(1, 'Common'),
	(2, 'Superior'),
	(3, 'Legendary');

INSERT INTO Items (id, name, display_name, description, rp_description, mesh_name, gold, gold_sell_value, uses_size_max, is_consumed, equip_type_id, item_quality_id, is_vendor_item, is_trashable) VALUES
	(1, 'short_sword', 'Short Sword', 'A plain blade, easy to carry.', 'Well worn at the grip.', 'short_sword', 40, 20, 1, 0, 1, 1, 1, 1),
	(2, 'travel_bread', 'Travel Bread', 'Heals a little when eaten.', 'Baked hard to last the road.', '', 10, 5, 1, 1, 13, 1, 1, 1);

INSERT INTO linkItemCanEquip (item_id, hero_type_id) VALUES
	(1, 1),
	(1, 2),
	(1, 3),
	(2, 1),
	(2, 2),
	(2, 3);

INSERT INTO ExpansionPackTypes (id, display_name, is_consumable) VALUES
	(1, 'Warriors', 0),
	(2, 'Regions', 0),
	(3, 'Items', 0),
	(4, 'Enemies', 0),
	(5, 'Consumables', 1);

INSERT INTO Tips (tip) VALUES
	('Rest in a town between quests to recover your wounds.'),
	('A warrior who carries bread never goes hungry on the road.');

-- the opening screen's new-content flashers: m_iconChoices must reach version 2 and content type 3 (icon 0 = no icon)
INSERT INTO NewContentFlashersIconID (content_type, icon_id, added_in) VALUES
	(3, 0, 2);

-- Rows the dungeon reads

INSERT INTO Blueprints (tileset_id, tiletype_id, filename) VALUES
	(1, 1, 'og_corner_01'),
	(1, 2, 'og_corridor_01'),
	(1, 2, 'og_corridor_02'),
	(1, 3, 'og_junction_01'),
	(1, 4, 'og_room_01'),
	(1, 4, 'og_room_02'),
	(1, 4, 'og_room_04');

INSERT INTO Talents (id, base_talent_name, display_name, description) VALUES
	(32, 'poisoned', 'Poisoned', 'Poison is in the blood.');

-- The world map
-- 37 is the starting village (eMetaLocation_Village), 85 the first dungeon where a new party starts; 37, 95 and 15
-- are the settlements fast travel goes between (regions 1, 4 and 2); 95 is discovered from the start, 15 when a game
-- is loaded; 40 is found when the party comes out of 85; 60 is the vault a blue quest sends the party to.
-- Routes are one row each way; distance is the weeks the trip takes.

INSERT INTO MapLocationTypes (ID, name, icon, isSettlement, isEventSpawner, isDungeon) VALUES
	(1, 'MAP_TYPE_SETTLEMENT', 0, 1, 0, 0),
	(5, 'MAP_TYPE_RED_DUNGEON', 0, 0, 0, 1),
	(7, 'MAP_TYPE_BLUE_DUNGEON', 0, 0, 0, 1);

-- OverlayRegionInfo shows MapRegion.name as it is (not a string key)
INSERT INTO MapRegion (id, name) VALUES
	(1, 'The Lowmarch'),
	(2, 'The Southfold'),
	(4, 'The Westvale');

INSERT INTO MapLocation (id, Type, map_region_id, display_name, x, y, reveal_texture, reveal_size_x) VALUES
	(37, 1, 1, 'MAP_LOCATION_37', -4.0, 2.0, 'reveal_round', 256),
	(40, 1, 1, 'MAP_LOCATION_40', 5.0, -3.0, 'reveal_round', 256),
	(85, 5, 1, 'MAP_LOCATION_85', 3.0, 6.0, 'reveal_round', 128),
	(15, 1, 2, 'MAP_LOCATION_15', -12.0, -4.0, 'reveal_round', 256),
	(60, 7, 1, 'MAP_LOCATION_60', -2.0, -7.0, '', 0),
	(95, 1, 4, 'MAP_LOCATION_95', 9.0, 11.0, 'reveal_round', 256);

INSERT INTO linkLocationNetwork (start_location_id, end_location_id, distance, spline_point_1) VALUES
	(85, 37, 2, ''),
	(37, 85, 2, ''),
	(85, 40, 3, ''),
	(40, 85, 3, ''),
	(37, 40, 4, '0.5,-0.5'),
	(40, 37, 4, '0.5,-0.5'),
	(37, 60, 3, ''),
	(60, 37, 3, '');

-- the random event a trip of more than two weeks may meet on the road (event_category 1, a chain start)
INSERT INTO Events (id, event_type, event_category, is_random_event_chain_start, p1, p2, p3, p4) VALUES
	(950, 'gen_text_large', 1, 1, 'TRAVEL_EVENT_TITLE', 'TRAVEL_EVENT_TEXT', 'LOC_CONTINUE', '0');

-- the journal's root (id 0) and the map's page (182, unlocked when the map is first active)
INSERT INTO JournalContents (id, parent_id, page_id, display_name, subpage_order) VALUES
	(0, -1, 0, 'JOURNAL_CONTENTS', 0),
	(1, 0, 182, 'JOURNAL_MAP', 1);

INSERT INTO JournalPages (id, page_type, journal_entry) VALUES
	(182, 3, 'JOURNAL_MAP_TEXT');

-- Entering a dungeon
-- Room pieces the deck deals from for every tile set (1 classic, 2 snow, 3 moss, 4 fire, 5 rat warrens, 6 crypts):
-- tiletype 1 corner, 2 corridor, 3 junction, 4 room; objective rooms are named by the quests. Set 1 is above.
INSERT INTO Blueprints (tileset_id, tiletype_id, filename) VALUES
	(2, 1, 'og_corner_01'),
	(2, 2, 'og_corridor_01'),
	(2, 2, 'og_corridor_02'),
	(2, 3, 'og_junction_01'),
	(2, 4, 'og_room_01'),
	(2, 4, 'og_room_02'),
	(2, 4, 'og_room_04'),
	(3, 1, 'og_corner_01'),
	(3, 2, 'og_corridor_01'),
	(3, 2, 'og_corridor_02'),
	(3, 3, 'og_junction_01'),
	(3, 4, 'og_room_01'),
	(3, 4, 'og_room_02'),
	(3, 4, 'og_room_04'),
	(4, 1, 'og_corner_01'),
	(4, 2, 'og_corridor_01'),
	(4, 2, 'og_corridor_02'),
	(4, 3, 'og_junction_01'),
	(4, 4, 'og_room_01'),
	(4, 4, 'og_room_02'),
	(4, 4, 'og_room_04'),
	(6, 1, 'og_corner_01'),
	(6, 2, 'og_corridor_01'),
	(6, 2, 'og_corridor_02'),
	(6, 3, 'og_junction_01'),
	(6, 4, 'og_room_01'),
	(6, 4, 'og_room_02'),
	(6, 4, 'og_room_04'),
	(5, 1, 'og_corner_01'),
	(5, 2, 'og_corridor_01'),
	(5, 2, 'og_corridor_02'),
	(5, 3, 'og_junction_01'),
	(5, 4, 'ska_room_01'),
	(5, 4, 'ska_room_04');

-- the monsters: race 5 orc, 6 goblin, 7 critter, 8 rat-kin; wounds and attacks are dice strings
INSERT INTO CharacterSheets (id, display_name, kit_name, race_id, gold, xp, move, weapon_skill, ballistic_skill, strength, damage_dice, toughness, wounds, initiative, attacks, luck, willpower, wisdom, escape_pinning, ranged_attacks, is_enemy) VALUES
	(500, 'MONSTER_500', 'cave_goblin', 6, 5, 10, 4, 2, 5, 3, 1, 3, '3', 2, '1', 0, 2, 0, 0, '0', 1),
	(501, 'MONSTER_501', 'orc_brute', 5, 10, 25, 4, 3, 5, 3, 1, 4, '1D6+2', 2, '1', 0, 3, 0, 0, '0', 1),
	(502, 'MONSTER_502', 'orc_chief', 5, 40, 90, 4, 4, 4, 4, 2, 4, '2D6+4', 3, '2', 0, 4, 0, 0, '0', 1),
	(503, 'MONSTER_503', 'rat_warrior', 8, 6, 15, 5, 3, 4, 3, 1, 3, '4', 4, '1', 0, 2, 0, 0, '0', 1),
	(504, 'MONSTER_504', 'rat_brute', 8, 30, 80, 6, 3, 6, 5, 2, 5, '3D6', 3, '3', 0, 3, 0, 0, '0', 1),
	(505, 'MONSTER_505', 'cave_bat', 7, 1, 5, 8, 2, 6, 2, 1, 2, '1', 5, '1', 0, 1, 0, 0, '0', 1);

-- monster parties by level (1-based), objective or not, and denizens (1 critters, 2 orcs and goblins, 3 rat-kin);
-- the rows with a filter or with level 0 are the ones quests name
INSERT INTO MonsterTable (id, level, is_objective, denizens_id, filter, csid_1, count_1, csid_2, count_2) VALUES
	(1, 1, 0, 2, '', 500, '1D3+1', 0, ''),
	(2, 2, 0, 2, '', 500, '1D3+1', 0, ''),
	(3, 3, 0, 2, '', 500, '1D3+2', 501, '1D2'),
	(4, 4, 0, 2, '', 500, '1D3+2', 501, '1D3'),
	(5, 5, 0, 2, '', 500, '1D3+3', 501, '1D3'),
	(6, 6, 0, 2, '', 500, '1D3+3', 501, '1D4'),
	(7, 7, 0, 2, '', 500, '1D3+4', 501, '1D4'),
	(8, 8, 0, 2, '', 500, '1D3+4', 501, '1D5'),
	(11, 1, 1, 2, '', 502, '1', 501, '1D3+0'),
	(12, 2, 1, 2, '', 502, '1', 501, '1D3+1'),
	(13, 3, 1, 2, '', 502, '1', 501, '1D3+1'),
	(14, 4, 1, 2, '', 502, '1', 501, '1D3+2'),
	(15, 5, 1, 2, '', 502, '1', 501, '1D3+2'),
	(16, 6, 1, 2, '', 502, '1', 501, '1D3+3'),
	(17, 7, 1, 2, '', 502, '1', 501, '1D3+3'),
	(18, 8, 1, 2, '', 502, '1', 501, '1D3+4'),
	(21, 1, 0, 3, '', 503, '1D3+1', 0, ''),
	(22, 2, 0, 3, '', 503, '1D3+1', 0, ''),
	(23, 3, 0, 3, '', 503, '1D3+2', 0, ''),
	(24, 4, 0, 3, '', 503, '1D3+2', 0, ''),
	(25, 5, 0, 3, '', 503, '1D3+3', 504, '1'),
	(26, 6, 0, 3, '', 503, '1D3+3', 504, '1'),
	(27, 7, 0, 3, '', 503, '1D3+4', 504, '1'),
	(28, 8, 0, 3, '', 503, '1D3+4', 504, '1'),
	(31, 1, 1, 3, '', 504, '1', 503, '1D3+0'),
	(32, 2, 1, 3, '', 504, '1', 503, '1D3+1'),
	(33, 3, 1, 3, '', 504, '1', 503, '1D3+1'),
	(34, 4, 1, 3, '', 504, '1', 503, '1D3+2'),
	(35, 5, 1, 3, '', 504, '1', 503, '1D3+2'),
	(36, 6, 1, 3, '', 504, '1', 503, '1D3+3'),
	(37, 7, 1, 3, '', 504, '1', 503, '1D3+3'),
	(38, 8, 1, 3, '', 504, '1', 503, '1D3+4'),
	(41, 1, 0, 1, '', 505, '1D3', 0, ''),
	(42, 2, 0, 1, '', 505, '1D3+1', 0, ''),
	(51, 3, 0, 2, 'Q04', 501, '1D3', 0, ''),
	(52, 5, 0, 3, 'QS04', 503, '1D3+2', 0, ''),
	(53, 5, 1, 3, 'QS04', 504, '1', 503, '2'),
	(54, 6, 0, 3, 'B04_Random', 503, '1D6', 0, ''),
	(179, 0, 1, 2, '', 502, '1', 500, '1D3'),
	(185, 0, 1, 2, '', 502, '1', 501, '1D3'),
	(188, 0, 0, 1, '', 505, '1', 0, ''),
	(189, 0, 0, 1, '', 505, '2', 0, ''),
	(190, 0, 0, 3, '', 503, '2', 0, ''),
	(191, 0, 0, 3, '', 503, '1D3', 0, ''),
	(192, 0, 0, 3, '', 503, '1D3+1', 0, ''),
	(193, 0, 0, 3, '', 503, '1D3+2', 0, ''),
	(198, 0, 0, 3, '', 503, '2', 504, '1'),
	(205, 0, 0, 3, '', 504, '1', 0, ''),
	(210, 0, 0, 3, '', 503, '1D6', 0, ''),
	(211, 0, 0, 3, '', 504, '1', 503, '1D3'),
	(212, 0, 1, 3, '', 504, '2', 0, ''),
	(128, 0, 1, 3, '', 504, '1', 503, '1D3'),
	(184, 0, 1, 2, '', 502, '1', 500, '1D6'),
	(197, 0, 1, 3, '', 504, '1', 503, '2'),
	(206, 0, 1, 3, '', 504, '2', 0, ''),
	(209, 0, 1, 3, '', 504, '1', 503, '1D3+1'),
	(255, 0, 0, 2, '', 500, '1', 0, ''),
	(257, 0, 0, 3, '', 503, '1D3', 0, ''),
	(258, 0, 1, 3, '', 504, '1', 503, '2'),
	(343, 0, 1, 2, '', 501, '1', 500, '1D3'),
	(1040, 0, 1, 2, '', 502, '1', 501, '2'),
	(1046, 0, 1, 2, '', 502, '1', 501, '1D3+1');

-- the story quests the quest classes name (minimum_level is 1-based). A settlement reads the quests it hosts in row
-- order (SettlementStateGiveQuest), so its rows stand in descending quest_tier: it gives the lowest tier first, and the
-- next once the one before is taken. Millbrook (37) hosts 3, 9 and 10, Ashford (40) 1 and 2, Westgate (95) 25 to 32,
-- Southmere (15) 11, 12, 14 and the last quest, 35 (their rows follow 35's, below)
INSERT INTO Quests (id, display_name, map_location_id, associated_settlement_id, minimum_level, dungeon_generator, quest_tier, give_quest_event_id) VALUES
	(10, 'QUEST_NAME_10', 47, 37, 3, 'QuestQ04', 3, 5410),
	(9, 'QUEST_NAME_9', 46, 37, 2, 'QuestQ02', 2, 5409),
	(3, 'QUEST_NAME_3', 85, 37, 1, 'QuestQ01', 1, 5000),
	(2, 'QUEST_NAME_2', 48, 40, 2, 'QuestQ05', 2, 5402),
	(1, 'QUEST_NAME_1', 45, 40, 1, 'QuestQ03', 1, 5001),
	(32, 'QUEST_NAME_32', 103, 95, 8, 'QuestQS08', 8, 5432),
	(31, 'QUEST_NAME_31', 102, 95, 7, 'QuestQS07', 7, 5431),
	(30, 'QUEST_NAME_30', 101, 95, 6, 'QuestQS05', 6, 5430),
	(28, 'QUEST_NAME_28', 100, 95, 5, 'QuestQS06', 5, 5428),
	(29, 'QUEST_NAME_29', 99, 95, 5, 'QuestQS04', 4, 5429),
	(27, 'QUEST_NAME_27', 98, 95, 3, 'QuestQS02', 3, 5427),
	(26, 'QUEST_NAME_26', 97, 95, 4, 'QuestQS01', 2, 5426),
	(25, 'QUEST_NAME_25', 96, 95, 4, 'QuestQS03', 1, 5425);

-- the bar drawn around a figure on the board; every character sheet so far uses healthbar 0
INSERT INTO Healthbars (id, angle, bar_speed, colour, decrease_colour, increase_colour, distance, effect_template, pause_length, thickness) VALUES
	(0, 1.2, 2.0, '0.2,0.8,0.2,1', '0.8,0.1,0.1,1', '0.9,0.9,0.9,1', 0.45, 'healthbar', 0.5, 0.08);

-- the dungeon's own room events: 22 a room's monsters, 23 the objective room's, 26 a room cleared without a fight,
-- 62 loot, 84 and 85 the way out; their event classes come with dungeon play (which sets event_type)
INSERT INTO Events (id, event_category) VALUES
	(22, 0),
	(23, 0),
	(26, 0),
	(62, 0),
	(84, 0),
	(85, 0);

-- A new party and its saves
-- A new party (Party.createNewWarriorSet): the four starting heroes and, as the store answers every pack owned, the
-- seven pack heroes. HeroTypes.id is WQWarriorType, csID the CharacterSheets row the code names; race 1 human, 2 elf,
-- 3 dwarf, 9 ogre. One name each, the talents heroes are made with (179 unarmed attack, 147 moving, 28 and 1 spells,
-- 359 faith, 2000 a watch bonus) and the starting items GlobalMembersWarriorHelper.GiveUnitStartingItems hands out.
INSERT INTO HeroTypes (id, name, architype, description, raceID, csID) VALUES
	(1, 'raider', 'HERO_ARCHETYPE_1', 'HERO_DESCRIPTION_1', 1, 1),
	(2, 'scout', 'HERO_ARCHETYPE_2', 'HERO_DESCRIPTION_2', 2, 2),
	(3, 'guard', 'HERO_ARCHETYPE_3', 'HERO_DESCRIPTION_3', 3, 3),
	(4, 'mage', 'HERO_ARCHETYPE_4', 'HERO_DESCRIPTION_4', 1, 4),
	(5, 'axeman', 'HERO_ARCHETYPE_5', 'HERO_DESCRIPTION_5', 3, 51),
	(6, 'priest', 'HERO_ARCHETYPE_6', 'HERO_DESCRIPTION_6', 1, 52),
	(7, 'high_mage', 'HERO_ARCHETYPE_7', 'HERO_DESCRIPTION_7', 2, 71),
	(8, 'fire_mage', 'HERO_ARCHETYPE_8', 'HERO_DESCRIPTION_8', 1, 1003),
	(9, 'shadow', 'HERO_ARCHETYPE_9', 'HERO_DESCRIPTION_9', 2, 1004),
	(10, 'cook', 'HERO_ARCHETYPE_10', 'HERO_DESCRIPTION_10', 9, 1005),
	(11, 'warden', 'HERO_ARCHETYPE_11', 'HERO_DESCRIPTION_11', 1, 1100);

INSERT INTO HeroNames (name, hero_type_id) VALUES
	('Orvald Stane', 1),
	('Lirien Ashvale', 2),
	('Dorrik Flintbrow', 3),
	('Maelis Corran', 4),
	('Brannoc Emberhand', 5),
	('Sister Adela Voss', 6),
	('Caerion Dawnmere', 7),
	('Tamsin Holloway', 8),
	('Veyra Nightfen', 9),
	('Grub Wideback', 10),
	('Hallam Crane', 11);

INSERT INTO CharacterSheets (id, display_name, kit_name, race_id, move, weapon_skill, ballistic_skill, strength, damage_dice, toughness, wounds, initiative, attacks, luck, willpower, wisdom, escape_pinning, ranged_attacks) VALUES
	(1, 'HERO_ARCHETYPE_1', 'hero_raider', 1, 4, 4, 5, 4, 1, 3, 9, 3, 1, 0, 2, 0, 4, 0),
	(2, 'HERO_ARCHETYPE_2', 'hero_scout', 2, 5, 4, 3, 3, 1, 3, 7, 6, 1, 0, 3, 0, 5, 1),
	(3, 'HERO_ARCHETYPE_3', 'hero_guard', 3, 4, 4, 5, 3, 1, 4, 8, 2, 1, 0, 4, 0, 4, 0),
	(4, 'HERO_ARCHETYPE_4', 'hero_mage', 1, 4, 2, 6, 3, 1, 3, 6, 3, 1, 0, 4, 3, 4, 0),
	(51, 'HERO_ARCHETYPE_5', 'hero_axeman', 3, 4, 5, 5, 4, 1, 4, 9, 2, 1, 0, 3, 0, 4, 0),
	(52, 'HERO_ARCHETYPE_6', 'hero_priest', 1, 4, 4, 5, 3, 1, 3, 8, 3, 1, 0, 4, 2, 4, 0),
	(71, 'HERO_ARCHETYPE_7', 'hero_high_mage', 2, 4, 3, 5, 3, 1, 3, 6, 5, 1, 0, 4, 3, 5, 0),
	(1003, 'HERO_ARCHETYPE_8', 'hero_fire_mage', 1, 4, 2, 6, 3, 1, 3, 6, 3, 1, 0, 4, 3, 4, 0),
	(1004, 'HERO_ARCHETYPE_9', 'hero_shadow', 2, 5, 4, 3, 3, 1, 3, 7, 6, 1, 0, 3, 0, 5, 1),
	(1005, 'HERO_ARCHETYPE_10', 'hero_cook', 9, 4, 3, 5, 5, 1, 5, 11, 2, 1, 0, 2, 0, 3, 0),
	(1100, 'HERO_ARCHETYPE_11', 'hero_warden', 1, 4, 4, 4, 3, 1, 3, 8, 4, 1, 0, 4, 1, 4, 1);

INSERT INTO Talents (id, base_talent_name, display_name, description, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12) VALUES
	(179, 'attack_melee_st', 'TALENT_179', 'TALENT_179_DESCRIPTION', 'attack', '1D3', '', '', '', '', '', '', '', '', '', ''),
	(147, 'move_st', 'TALENT_147', 'TALENT_147_DESCRIPTION', '', '', '', '', '', '', '', '', '', '', '', ''),
	(28, 'spell_pool', 'TALENT_28', 'TALENT_28_DESCRIPTION', '2', '', '', '', '', '', '', '', '', '', '', ''),
	(1, 'spell_pool', 'TALENT_1', 'TALENT_1_DESCRIPTION', '3', '', '', '', '', '', '', '', '', '', '', ''),
	(359, 'faith_store', 'TALENT_359', 'TALENT_359_DESCRIPTION', '0', '2', '0', '8', '10', '0', '10', '1', '1', '2', '1', '1'),
	(2000, 'value', 'TALENT_2000', 'TALENT_2000_DESCRIPTION', 'value', '1', '0', '', '', '', '', '', '', '', '', '');

INSERT INTO Items (id, name, display_name, description, rp_description, mesh_name, gold, gold_sell_value, uses_size_max, is_consumed, equip_type_id, item_quality_id, is_vendor_item, is_trashable) VALUES
	(3, 'iron_hammer', 'Iron Hammer', 'A heavy head on a short haft.', 'Dented from honest work.', 'iron_hammer', 60, 30, 1, 0, 1, 1, 1, 1),
	(49, 'healing_draught', 'Healing Draught', 'Heals some wounds when drunk.', 'Tastes of moss.', '', 30, 15, 1, 1, 13, 1, 1, 1),
	(116, 'hide_jerkin', 'Hide Jerkin', 'Light armour of stitched hide.', 'Smells of the forest.', 'hide_jerkin', 50, 25, 1, 0, 6, 1, 1, 1),
	(119, 'round_shield', 'Round Shield', 'A wooden shield rimmed with iron.', 'Painted long ago.', 'round_shield', 40, 20, 1, 0, 8, 1, 1, 1),
	(123, 'felt_cap', 'Felt Cap', 'Keeps the rain off.', 'A feather in the band.', 'felt_cap', 20, 10, 1, 0, 7, 1, 1, 1),
	(127, 'crow_mace', 'Crow Mace', 'A mace with a beaked head.', 'Black iron, cold to the touch.', 'crow_mace', 120, 60, 1, 0, 1, 2, 0, 1),
	(204, 'clay_chalice', 'Clay Chalice', 'A small cup blessed at a shrine.', 'Never quite empty.', '', 90, 45, 1, 0, 12, 1, 0, 1),
	(370, 'great_axe', 'Great Axe', 'An axe for two hands.', 'Heavier than it looks.', 'great_axe', 90, 45, 1, 0, 2, 1, 1, 1),
	(376, 'dusk_cloak', 'Dusk Cloak', 'A cloak that is hard to hit.', 'The colour of evening.', '', 80, 40, 1, 0, 12, 1, 0, 1),
	(379, 'grey_robe', 'Grey Robe', 'A mage''s plain robe.', 'Patched at the elbows.', 'grey_robe', 40, 20, 1, 0, 6, 1, 1, 1),
	(386, 'yew_bow', 'Yew Bow', 'A long bow of yew.', 'Strung with care.', 'yew_bow', 70, 35, 1, 0, 4, 1, 1, 1),
	(389, 'ash_staff', 'Ash Staff', 'A walking staff that steadies a spell.', 'Carved with small runes.', 'ash_staff', 50, 25, 1, 0, 11, 1, 1, 1),
	(395, 'hunting_knife', 'Hunting Knife', 'A short knife for close work.', 'Sharp enough.', 'hunting_knife', 30, 15, 1, 0, 1, 1, 1, 1),
	(398, 'plain_mace', 'Plain Mace', 'A flanged mace.', 'Worn smooth at the grip.', 'plain_mace', 50, 25, 1, 0, 1, 1, 1, 1),
	(407, 'hand_axe', 'Hand Axe', 'A one-handed axe.', 'Nicked along the edge.', 'hand_axe', 40, 20, 1, 0, 1, 1, 1, 1),
	(424, 'kitchen_hammer', 'Kitchen Hammer', 'A hammer meant for meat.', 'Greasy.', 'kitchen_hammer', 110, 55, 1, 0, 2, 2, 0, 1),
	(435, 'pocket_crossbow', 'Pocket Crossbow', 'A small crossbow for one hand.', 'Clicks when cocked.', 'pocket_crossbow', 80, 40, 1, 0, 4, 1, 1, 1),
	(445, 'glow_lantern', 'Glow Lantern', 'A lantern that never runs dry.', 'Warm in the hand.', '', 300, 150, 1, 0, 12, 3, 0, 0),
	(1005, 'herb_salve', 'Herb Salve', 'Soothes a wound.', 'Smells of mint.', '', 20, 10, 1, 1, 13, 1, 1, 1),
	(1023, 'wide_hat', 'Wide Hat', 'A hat with a broad brim.', 'Singed at the edge.', 'wide_hat', 30, 15, 1, 0, 7, 1, 1, 1),
	(2000, 'short_blade', 'Short Blade', 'A plain straight blade.', 'Kept oiled.', 'short_blade', 40, 20, 1, 0, 1, 1, 1, 1),
	(2003, 'buckler', 'Buckler', 'A small fist shield.', 'Studded with nails.', 'buckler', 30, 15, 1, 0, 8, 1, 1, 1),
	(2013, 'hand_gun', 'Hand Gun', 'A powder pistol.', 'Smells of smoke.', 'hand_gun', 100, 50, 1, 0, 4, 1, 1, 1),
	(2016, 'leather_vest', 'Leather Vest', 'A stiff leather vest.', 'Buckled tight.', 'leather_vest', 90, 45, 1, 0, 6, 2, 0, 1);

INSERT INTO linkItemCanEquip (item_id, hero_type_id) VALUES
	(3, 3),
	(49, 1), (49, 2), (49, 3), (49, 4), (49, 5), (49, 6), (49, 7), (49, 8), (49, 9), (49, 10), (49, 11),
	(116, 2),
	(119, 3),
	(123, 1),
	(127, 4),
	(204, 6),
	(370, 5),
	(376, 7),
	(379, 4),
	(386, 2), (386, 9),
	(389, 4), (389, 8),
	(395, 2), (395, 7), (395, 9),
	(398, 6),
	(407, 1),
	(424, 10),
	(435, 1),
	(445, 8),
	(1005, 10),
	(1023, 8),
	(2000, 11),
	(2003, 11),
	(2013, 11),
	(2016, 11);

-- Events
-- 323 is the chain the opening intro starts (and the tutorial's outro): a page of text, then a choice of two roads;
-- the forest road unlocks the journal page 300 before its own page of text, the river road finds 50 gold (608,
-- gen_receive_item: p1 an item id or 0, p2 the gold, p3 the next event). Both roads end in 606, which gives the
-- party its warriors for the first dungeon (tut_finish_tutorial: the starting four, the tutorial's hero let go).
INSERT INTO Events (id, event_type, p1, p2, p3, p4, p5, p6, p7) VALUES
	(323, 'gen_text_large', 'INTRO_EVENT_TITLE', 'INTRO_EVENT_TEXT', 'LOC_CONTINUE', '600', '', '', ''),
	(600, 'gen_text_decision', 'INTRO_CHOICE_TITLE', 'INTRO_CHOICE_TEXT', 'INTRO_CHOICE_RIVER', '601', '', 'INTRO_CHOICE_FOREST', '602'),
	(601, 'gen_text_large', 'INTRO_RIVER_TITLE', 'INTRO_RIVER_TEXT', 'LOC_CONTINUE', '608', '', '', ''),
	(608, 'gen_receive_item', '0', '50', '606', '', '', '', ''),
	(602, 'gen_unlock_journal', '300', '603', '', '', '', '', ''),
	(603, 'gen_text_large', 'INTRO_FOREST_TITLE', 'INTRO_FOREST_TEXT', 'LOC_CONTINUE', '606', '', '', ''),
	(606, 'tut_finish_tutorial', '', '', '', '', '', '', '');

-- the first dungeon's own events (QuestFirstDungeon): its intro text (313, also the tutorial's), the choice of the
-- warrior who leads (586, a warrior decision: 227 selects the warrior chosen, 607 names them), the objective room's
-- text (588); 589 is its outro, played on the map afterwards.
-- The tutorial (QuestTutorial): 457 opens it with the first banner; 279 dismisses the banner as each room opens;
-- the banners (tut_show_banner_event, p1 the Tutorials id, p2 the next event) teach as the rows of Tutorials say;
-- 311 starts the fight in the rooms whose monsters stand still until then; 312 is the last room's text.
INSERT INTO Events (id, event_type, p1, p2, p3, p4) VALUES
	(313, 'gen_text_large', 'DUNGEON_INTRO_TITLE', 'DUNGEON_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(607, 'gen_text_large', 'FIRST_DUNGEON_TITLE', 'FIRST_DUNGEON_LEAD_TEXT', 'LOC_CONTINUE', '0'),
	(227, 'gen_select_unit', '0', '', '', '0'),
	(588, 'gen_text_large', 'FIRST_DUNGEON_OBJECTIVE_TITLE', 'FIRST_DUNGEON_OBJECTIVE_TEXT', 'LOC_CONTINUE', '0'),
	(589, 'gen_text_large', 'FIRST_DUNGEON_OUTRO_TITLE', 'FIRST_DUNGEON_OUTRO_TEXT', 'LOC_CONTINUE', '0'),
	(457, 'tut_show_banner_event', '1', '0', '', ''),
	(279, 'tut_dismiss_banner_event', '', '', '', ''),
	(732, 'tut_show_banner_event', '2', '0', '', ''),
	(283, 'gen_text_large', 'TUTORIAL_CORRIDOR_TITLE', 'TUTORIAL_CORRIDOR_TEXT', 'LOC_CONTINUE', '0'),
	(459, 'tut_show_banner_event', '3', '0', '', ''),
	(281, 'tut_show_banner_event', '4', '0', '', ''),
	(311, 'tut_set_in_combat', '', '', '', ''),
	(524, 'tut_show_banner_event', '5', '0', '', ''),
	(528, 'tut_transfer_neutral_units', '', '', '', ''),
	(526, 'tut_show_banner_event', '6', '0', '', ''),
	(287, 'gen_text_large', 'TUTORIAL_ROOM_TITLE', 'TUTORIAL_ROOM_TEXT', 'LOC_CONTINUE', '0'),
	(312, 'gen_text_large', 'TUTORIAL_BOSS_TITLE', 'TUTORIAL_BOSS_TEXT', 'LOC_CONTINUE', '0'),
	(525, 'tut_show_banner_event', '7', '0', '', ''),
	(324, 'tut_show_banner_event', '8', '0', '', '');

INSERT INTO Events (id, event_type, p1, p2, p3, p4, p5, p6) VALUES
	(586, 'gen_warrior_decision', 'FIRST_DUNGEON_TITLE', 'FIRST_DUNGEON_TEXT', 'FIRST_DUNGEON_ACTION', '1', '', '607');

-- 84, the dungeon's way out (its row is with the rows for entering a dungeon), leaves the dungeon: to the map, or from the
-- tutorial to the opening intro
UPDATE Events SET event_type='dun_leave_dungeon' WHERE id=84;

-- dismiss_condition is WQTutorialConditions (0 tap, 1 select, 3 player end turn, 4 combat complete, 9 move, 11 time)
INSERT INTO Tutorials (ID, display_text, chained_tutorial, dismiss_condition, time_limit) VALUES
	(1, 'TUTORIAL_1', 2, 1, 0),
	(2, 'TUTORIAL_2', 0, 9, 0),
	(3, 'TUTORIAL_3', 0, 3, 0),
	(4, 'TUTORIAL_4', 0, 0, 0),
	(5, 'TUTORIAL_5', 0, 4, 0),
	(6, 'TUTORIAL_6', 0, 3, 0),
	(7, 'TUTORIAL_7', 0, 4, 0),
	(8, 'TUTORIAL_8', 0, 11, 8);

-- the tutorial's warrior (Party.createTutorialWarriorSet: sheet 70, a maul, a helm, a mail shirt and boots)
INSERT INTO CharacterSheets (id, display_name, kit_name, race_id, move, weapon_skill, ballistic_skill, strength, damage_dice, toughness, wounds, initiative, attacks, luck, willpower, wisdom, escape_pinning, ranged_attacks) VALUES
	(70, 'HERO_ARCHETYPE_1', 'hero_raider', 1, 4, 4, 5, 4, 1, 3, 12, 3, 1, 0, 2, 0, 4, 0);

INSERT INTO Items (id, name, display_name, description, rp_description, mesh_name, gold, gold_sell_value, uses_size_max, is_consumed, equip_type_id, item_quality_id, is_vendor_item, is_trashable) VALUES
	(309, 'war_maul', 'War Maul', 'A heavy maul for two hands.', 'Its head is chipped stone.', 'war_maul', 100, 50, 1, 0, 2, 2, 0, 0),
	(164, 'iron_helm', 'Iron Helm', 'A round helm of iron.', 'Dented over the brow.', 'iron_helm', 60, 30, 1, 0, 7, 2, 0, 0),
	(90, 'mail_shirt', 'Mail Shirt', 'A shirt of iron rings.', 'Rattles when you walk.', 'mail_shirt', 120, 60, 1, 0, 6, 2, 0, 0),
	(139, 'road_boots', 'Road Boots', 'Thick boots for long roads.', 'Resoled twice.', 'road_boots', 40, 20, 1, 0, 9, 2, 0, 0);

INSERT INTO linkItemCanEquip (item_id, hero_type_id) VALUES
	(309, 1),
	(164, 1),
	(90, 1),
	(139, 1);

-- the journal's pages: 300 the forest road (the opening intro unlocks it), 192 the dungeon (the dungeon menu's journal
-- button opens it)
INSERT INTO JournalContents (id, parent_id, page_id, display_name, subpage_order) VALUES
	(2, 0, 300, 'JOURNAL_FOREST_ROAD', 2),
	(3, 0, 192, 'JOURNAL_DUNGEON', 3);

INSERT INTO JournalPages (id, page_type, journal_entry) VALUES
	(300, 3, 'JOURNAL_FOREST_ROAD_TEXT'),
	(192, 3, 'JOURNAL_DUNGEON_TEXT');

-- on the road (MetaGameStateMapTravelEvent): travel bread goes stale on a long trip away from a dungeon
-- (gen_consume_perishables); 951, the other random chain of the road, picks one warrior of the party
-- (gen_warrior_random: p1 0 the whole party, p2 the next event, p3 the alias to set, '' = selected_warrior)
UPDATE Items SET chance_to_spoil='1' WHERE id=2;

INSERT INTO Events (id, event_type, event_category, is_random_event_chain_start, p1, p2, p3, p4) VALUES
	(951, 'gen_warrior_random', 1, 1, '0', '953', '', ''),
	(953, 'gen_text_large', 0, 0, 'ROAD_WARRIOR_TITLE', 'ROAD_WARRIOR_TEXT', 'LOC_CONTINUE', '0');

-- the tutorial's second room (og_room_03_tut.blueprint) holds a wizard (sheet 4) the goblins keep; 528 hands him to the
-- player with the kit EventTransferNeutralUnitsToPlayer gives him (113, 150, 368)
INSERT INTO Items (id, name, display_name, description, rp_description, mesh_name, gold, gold_sell_value, uses_size_max, is_consumed, equip_type_id, item_quality_id, is_vendor_item, is_trashable) VALUES
	(113, 'glass_orb', 'Glass Orb', 'A clouded orb that glows at need.', 'Warm in the hand.', 'glass_orb', 80, 40, 1, 0, 12, 2, 0, 0),
	(150, 'coil_of_rope', 'Coil of Rope', 'Good hemp rope.', 'Knotted every yard.', 'coil_of_rope', 20, 10, 1, 0, 12, 2, 0, 0),
	(368, 'buckler', 'Buckler', 'A small round shield.', 'Its rim is notched.', 'buckler', 40, 20, 1, 0, 8, 2, 0, 0);

INSERT INTO linkItemCanEquip (item_id, hero_type_id) VALUES
	(113, 4),
	(150, 4),
	(368, 4);

-- 26 (a room done without a fight) keeps the number of warriors in the dungeon in the dungeon's blackboard
-- (dun_store_party_size: p1 the key, p2 the folder, p3 the next event); 85 (the objective room's fight won, before
-- the way out) marks the fight complete (dun_combat_complete)
UPDATE Events SET event_type='dun_store_party_size', p1='party_size', p2='dungeon', p3='0' WHERE id=26;
UPDATE Events SET event_type='dun_combat_complete' WHERE id=85;
-- 62, the objective room's loot once its fight is won: 25 gold (gen_receive_item; the quests that hand out an item
-- through it set specific_item)
UPDATE Events SET event_type='gen_receive_item', p1='0', p2='25', p3='0' WHERE id=62;

-- a loose stone in the goblins' room (a tile event of og_room_03_tut.blueprint): 954 notes the warrior who stepped on
-- it as the selected warrior (dun_tile_event_triggered: p1 the next event), 955 tells what lay under it
INSERT INTO Events (id, event_type, p1, p2, p3, p4) VALUES
	(954, 'dun_tile_event_triggered', '955', '', '', ''),
	(955, 'gen_text_large', 'TUTORIAL_STONE_TITLE', 'TUTORIAL_STONE_TEXT', 'LOC_CONTINUE', '0');

-- The store
-- the store's packs: ids are WQExpansionPack, store_kit_token the product ids the code names (OverlayBuyGold,
-- OverlayBuyMagic, SKPaymentQueue); a warrior pack's expansion_info is its HeroTypes id; names starting magic_pack
-- are left out of the billing goods (GameStoreAssets); an item pack's expansion_info is its Items id (a new game puts
-- the items of the packs owned in the stash: Party.createPurchasedItems).
INSERT INTO ExpansionPacks (id, name, store_kit_token, expansion_type_id, expansion_info, basic_description, added_in_update, subtitle, description_a, description_b, description_c) VALUES
	(1, 'warrior_axeman', 'uk.co.evmemex.wq.dwarftrollslayer', 1, '5', 'The Axeman', 1, 'A new warrior', 'Fights with a great axe.', 'Joins your party in the next town.', 'Starts with his own axe.'),
	(2, 'warrior_priest', 'uk.co.evmemex.wq.warriorpriest', 1, '6', 'The Priest', 1, 'A new warrior', 'Heals his friends between blows.', 'Joins your party in the next town.', 'Starts with a hammer and a prayer book.'),
	(3, 'warrior_high_mage', 'uk.co.evmemex.wq.archmage', 1, '7', 'The High Mage', 1, 'A new warrior', 'Casts the oldest spells.', 'Joins your party in the next town.', 'Starts with a staff.'),
	(4, 'region_south', 'uk.co.evmemex.wq.regionskaven', 2, '', 'The South', 1, 'A new region', 'New towns to visit.', 'New roads to travel.', 'New quests to take.'),
	(5, 'gold_pack_a', 'uk.co.evmemex.wq.goldpacka', 5, '', 'A small purse of gold', 1, '', '', '', ''),
	(6, 'gold_pack_b', 'uk.co.evmemex.wq.goldpackb', 5, '', 'A chest of gold', 1, '', '', '', ''),
	(7, 'gold_pack_c', 'uk.co.evmemex.wq.goldpackc', 5, '', 'A cart of gold', 1, '', '', '', ''),
	(8, 'warrior_fire_mage', 'uk.co.evmemex.wq.brightwizard', 1, '8', 'The Fire Mage', 2, 'A new warrior', 'Throws fire at his foes.', 'Joins your party in the next town.', 'Starts with a staff.'),
	(9, 'warrior_shadow', 'uk.co.evmemex.wq.elfshadowwarrior', 1, '9', 'The Shadow', 2, 'A new warrior', 'Strikes from the dark.', 'Joins your party in the next town.', 'Starts with a bow and a blade.'),
	(10, 'warrior_cook', 'uk.co.evmemex.wq.ogreirongut', 1, '10', 'The Cook', 2, 'A new warrior', 'Big, hungry and hard to stop.', 'Joins your party in the next town.', 'Starts with a cleaver.'),
	(11, 'region_east', 'uk.co.evmemex.wq.regionaverland', 2, '', 'The East', 2, 'A new region', 'New towns to visit.', 'New roads to travel.', 'New quests to take.'),
	(12, 'item_war_maul', 'uk.co.evmemex.wq.item.gotreksaxe', 3, '309', 'The War Maul', 1, 'A new item', 'A heavy maul for two hands.', 'Waits in your stash.', ''),
	(13, 'item_short_sword', 'uk.co.evmemex.wq.item.slayerofkings', 3, '1', 'The Short Sword', 1, 'A new item', 'A plain blade, easy to carry.', 'Waits in your stash.', ''),
	(14, 'item_iron_hammer', 'uk.co.evmemex.wq.item.sunfang', 3, '3', 'The Iron Hammer', 1, 'A new item', 'A heavy head on a short haft.', 'Waits in your stash.', ''),
	(15, 'item_round_shield', 'uk.co.evmemex.wq.item.staffofvolans', 3, '119', 'The Round Shield', 1, 'A new item', 'A wooden shield rimmed with iron.', 'Waits in your stash.', ''),
	(16, 'item_iron_helm', 'uk.co.evmemex.wq.item.reaverbow', 3, '164', 'The Iron Helm', 1, 'A new item', 'A round helm of iron.', 'Waits in your stash.', ''),
	(17, 'enemy_bones', 'uk.co.evmemex.wq.enemy.skeletonsandnecromancers', 4, '', 'The Restless Bones', 2, 'New enemies', 'The dead walk in the dungeons.', '', ''),
	(18, 'enemy_night', 'uk.co.evmemex.wq.enemy.vampireandzombies', 4, '', 'The Night Folk', 2, 'New enemies', 'Pale hunters of the night.', '', ''),
	(19, 'tileset_crypt', 'uk.co.evmemex.wq.tileset.vampire', 4, '', 'The Crypts', 2, 'New dungeons', 'Dungeons of cold stone.', '', ''),
	(20, 'warrior_warden', 'uk.co.evmemex.wq.witchhunter', 1, '11', 'The Warden', 2, 'A new warrior', 'Hunts the wicked.', 'Joins your party in the next town.', 'Starts with a pistol and a sword.'),
	(21, 'magic_pack_a', 'uk.co.evmemex.wq.magica', 5, '', 'One magic point', 2, '', '', '', ''),
	(22, 'magic_pack_b', 'uk.co.evmemex.wq.magicb', 5, '', 'A handful of magic points', 2, '', '', '', ''),
	(23, 'magic_pack_c', 'uk.co.evmemex.wq.magicc', 5, '', 'A store of magic points', 2, '', '', '', '');

-- Settlements
-- The places of a settlement: id is WQSettlementLocation; filter picks the warriors (HeroTypes) a place is listed for
-- in the warrior's column of the square ('' every warrior); market and guild are in the column for all
-- (WQLocationsPanel.setupForNonSpecific), so they and the two non-places (exit, enter) match no warrior.
INSERT INTO SettlementLocation (id, name, display_name, filter) VALUES
	(1, 'alehouse', 'SETTLEMENT_LOCATION_ALEHOUSE', ''),
	(2, 'alchemist', 'SETTLEMENT_LOCATION_ALCHEMIST', 'WHERE id IN (4, 7, 8)'),
	(3, 'runesmith', 'SETTLEMENT_LOCATION_RUNESMITH', 'WHERE raceID=3'),
	(4, 'training_grounds', 'SETTLEMENT_LOCATION_TRAINING_GROUNDS', ''),
	(5, 'temple', 'SETTLEMENT_LOCATION_TEMPLE', 'WHERE id=6'),
	(6, 'market', 'SETTLEMENT_LOCATION_MARKET', 'WHERE id=0'),
	(7, 'adventurers_guild', 'SETTLEMENT_LOCATION_ADVENTURERS_GUILD', 'WHERE id=0'),
	(8, 'teleporter', 'SETTLEMENT_LOCATION_TELEPORTER', ''),
	(9, 'trollslayer_shrine', 'SETTLEMENT_LOCATION_TROLLSLAYER_SHRINE', 'WHERE id=5'),
	(10, 'temple_of_sigmar', 'SETTLEMENT_LOCATION_TEMPLE_OF_SIGMAR', 'WHERE id=11'),
	(11, 'exit', 'SETTLEMENT_LOCATION_EXIT', 'WHERE id=0'),
	(12, 'enter', 'SETTLEMENT_LOCATION_ENTER', 'WHERE id=0');

-- 8 is the chain every arrival starts (SettlementStateArrivalEvent): it runs the event a place has stored for the way in
INSERT INTO Events (id, event_type) VALUES
	(8, 'set_arrive_at_settlement');

-- the village's (37) trader: two draughts, a hammer and a lantern dearer than a new party's purse; the has_* pools
-- are off (they pick from vendors 1-6, which stay empty)
INSERT INTO Vendors (id, name, display_name) VALUES
	(10, 'village_trader', 'VENDOR_VILLAGE_TRADER');

INSERT INTO linkSettlementVendor (settlement_id, vendor_id) VALUES
	(37, 10);

INSERT INTO linkItemVendor (item_id, vendor_id, item_count) VALUES
	(49, 10, 2),
	(3, 10, 1),
	(445, 10, 1);

-- levelling at the training grounds: Levels.id is the level reached + 1 (the XP it needs and the gold the training
-- costs); a starting hero's (sheets 1-4) step to the second level (linkCharacterStatUp.level 2) is StatUp 1 (plain
-- numbers, new_skill on): the trainer teaches ability 2 then (Abilities.level_min/max is the level shown, counted
-- from 1), and the first hero's starting ability 1 (GiveUnitStartingAbilities) is upgraded to 3
INSERT INTO Levels (id, xp_to_next, gold_required) VALUES
	(1, 100, 150),
	(2, 250, 300);

INSERT INTO StatUp (id, new_skill, weapon_skill, strength, wounds) VALUES
	(1, 1, '1', '1', '2');

INSERT INTO linkCharacterStatUp (character_id, level, stat_up_id) VALUES
	(1, 2, 1),
	(2, 2, 1),
	(3, 2, 1),
	(4, 2, 1);

INSERT INTO Abilities (id, talent_id, display_name, type_description, level_min, level_max) VALUES
	(1, 2101, 'ABILITY_1', 'ABILITY_TYPE_SKILL', 1, 1),
	(2, 2100, 'ABILITY_2', 'ABILITY_TYPE_SKILL', 2, 2),
	(3, 2102, 'ABILITY_3', 'ABILITY_TYPE_SKILL', 2, 2);

INSERT INTO linkAbilitiesTrainer (ability_id, character_id, weight) VALUES
	(2, 1, 1),
	(2, 2, 1),
	(2, 3, 1),
	(2, 4, 1);

INSERT INTO linkAbilityUpgrades (csid, level, old_ability_id, new_ability_id) VALUES
	(1, 1, 1, 3);

INSERT INTO Talents (id, base_talent_name, display_name, description, p1, p2, p3) VALUES
	(2100, 'value', 'TALENT_2100', 'TALENT_2100_DESCRIPTION', 'value', '1', '0'),
	(2101, 'value', 'TALENT_2101', 'TALENT_2101_DESCRIPTION', 'value', '1', '0'),
	(2102, 'value', 'TALENT_2102', 'TALENT_2102_DESCRIPTION', 'value', '2', '0');

-- the slayers' shrine (SettlementTrollslayerShrine): 100 gives its blessing (talent_id, num_dungeons and who_to_give_to
-- are set by the shrine) to the selected warrior; 274-276 are the blessings it may roll
INSERT INTO Events (id, event_type, p1, p2, p3, p4) VALUES
	(100, 'gen_apply_talent', '0', '2', '1', '0');

INSERT INTO Talents (id, base_talent_name, display_name, description, p1, p2, p3) VALUES
	(274, 'value', 'TALENT_274', 'TALENT_274_DESCRIPTION', 'value', '1', '0'),
	(275, 'value', 'TALENT_275', 'TALENT_275_DESCRIPTION', 'value', '1', '0'),
	(276, 'value', 'TALENT_276', 'TALENT_276_DESCRIPTION', 'value', '1', '0');

-- The inventory
-- the iron helm (164, in every new party's stash) toughens its wearer by one while worn: a stat_modifier talent
-- (p1..p17 are the eCharacterProperty modifiers, p6 toughness)
INSERT INTO Talents (id, base_talent_name, display_name, description, p6) VALUES
	(2200, 'stat_modifier', 'TALENT_2200', 'TALENT_2200_DESCRIPTION', '1');

INSERT INTO linkItemTalent (item_id, talent_id, talent_group) VALUES
	(164, 2200, 0);

-- the healing draught (49, a consumable every starting hero carries) is drunk through its heal talent, an inventory
-- talent (category 2) the warrior casts on himself (healunit: p4 the heal, p8 self cast; no animation, so it heals at
-- once); its one use spent, the dungeon throws it away
INSERT INTO Talents (id, base_talent_name, display_name, description, talent_category_id, p4, p8) VALUES
	(2201, 'healunit', 'TALENT_2201', 'TALENT_2201_DESCRIPTION', 2, '2', '1');

INSERT INTO linkItemTalent (item_id, talent_id, talent_group) VALUES
	(49, 2201, 0);

-- Playing a dungeon
-- the warriors' melee attack (179) adds the attacker's strength once (p5, the strength multiplier)
UPDATE Talents SET p5='1' WHERE id=179;

-- the monsters fight with the same melee attack
INSERT INTO linkCharacterTalent (character_id, talent_id, use_weighting) VALUES
	(500, 179, 0),
	(501, 179, 0),
	(502, 179, 0),
	(503, 179, 0),
	(504, 179, 0),
	(505, 179, 0);

-- monsters arriving: 21 the wandering monsters of the power phase's unexpected event, 22 a room's, 23 the objective
-- room's (p1 picks the quest's monster table: 0 wandering, 1 room, 2 objective)
INSERT INTO Events (id, event_type, p1) VALUES
	(21, 'dun_spawn_monsters', '0');
UPDATE Events SET event_type='dun_spawn_monsters', p1='1' WHERE id=22;
UPDATE Events SET event_type='dun_spawn_monsters', p1='2' WHERE id=23;

-- Talents
-- one row for every talent class the game registers with UnitTalentFactory (base_talent_name = its type name, p1..p20
-- its parameters in the order its converter reads them); 3000 is the stat modifier the others hand out, 663 the
-- webbed state the web skills hand out (UnitSkillWeb.s_webbedEffectID). The
-- "value" family (poisoned, endure, ...) names its responder in p1, its value in p2 and its status type in p3.
INSERT INTO Talents (id, base_talent_name, display_name, description, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13, p14, p15, p16, p17, p18, p19, p20) VALUES
	(3000, 'stat_modifier', 'Steady Hand', 'Talent of type stat_modifier.', '0', '0', '0', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3001, 'absorb_and_explode', 'Absorb And Explode', 'Talent of type absorb_and_explode.', '1D3', '', '6', '0', '1', '', '1', '1', '0', '', '0', '', '', '', '', '', '', '', '', ''),
	(3002, 'add_power', 'Add Power', 'Talent of type add_power.', 'attack', '1', 'target', 'targetbright', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3003, 'ai_group_effect', 'Group Effect', 'Talent of type ai_group_effect.', '1D6', '4', 'attack', '1', '3000', '1', 'target', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3004, 'ai_group_ko', 'Group Knockout', 'Talent of type ai_group_ko.', '1D6', '4', 'attack', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3005, 'ai_heal_race', 'Heal Race', 'Talent of type ai_heal_race.', '1D3', '5', 'attack', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3006, 'ai_heal_self', 'Heal Self', 'Talent of type ai_heal_self.', '1D3', 'attack', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3007, 'ai_multitransfer', 'Multi Transfer', 'Talent of type ai_multitransfer.', '3000', 'playerturn', '3000', 'playerturn', '1', '5', '5', 'attack', '1', '', '', '', '', '', '', '', '', '', '', ''),
	(3008, 'ai_overwhelm', 'Overwhelm', 'Talent of type ai_overwhelm.', '1', '1', '2', '1', '3000', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3009, 'ai_resurrect', 'Raise Kin', 'Talent of type ai_resurrect.', 'attack', '5', '1', '500', '501', '502', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3010, 'ai_self_aoe', 'Self Burst', 'Talent of type ai_self_aoe.', '1D3', '6', 'attack', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3011, 'ai_send_to_void', 'Send To Void', 'Talent of type ai_send_to_void.', 'attack', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3012, 'ai_target_apply_effect', 'Target Effect', 'Talent of type ai_target_apply_effect.', '1D3', '1', 'attack', '3000', '1', '0', '1', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3013, 'alter_power_cost', 'Alter Power Cost', 'Talent of type alter_power_cost.', 'alter_power_cost', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3014, 'alter_power_roll', 'Alter Power Roll', 'Talent of type alter_power_roll.', 'alter_power_roll', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3015, 'ambush', 'Ambush', 'Talent of type ambush.', '4', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3016, 'aoe_heal', 'Healing Circle', 'Talent of type aoe_heal.', 'attack', '2', 'target', 'targetbright', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3017, 'apply_stun_on_ai', 'Stunning Blow', 'Talent of type apply_stun_on_ai.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3018, 'attack_and_move', 'Attack And Move', 'Talent of type attack_and_move.', 'attack_and_move', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3019, 'attack_melee_st', 'Melee Strike', 'Talent of type attack_melee_st.', 'attack', '1D6', 'target', 'targetbright', '1', '0', '', '6', '0', '', '0', '', '0', '', '0', '1', '1', '1', '', '0'),
	(3020, 'attack_melee_st_great_axe', 'Great Axe', 'Talent of type attack_melee_st_great_axe.', 'attack', '1D6', 'target', 'targetbright', '1', '0', '', '6', '0', '', '0', '', '0', '', '0', '1', '1', '1', '', ''),
	(3021, 'attack_melee_with_talent', 'Charged Strike', 'Talent of type attack_melee_with_talent.', '3000', 'target', 'targetbright', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3022, 'attack_modifier', 'Armour Breaker', 'Talent of type attack_modifier.', 'target', 'targetbright', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3023, 'attack_ranged', 'Bow Shot', 'Talent of type attack_ranged.', 'attack', '1D6', 'target', 'targetbright', '1', '0', '0', '1', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3024, 'attack_ranged_jammable', 'Crossbow Shot', 'Talent of type attack_ranged_jammable.', 'attack', '1D6', 'target', 'targetbright', '', '3000', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3025, 'attack_ranged_multi', 'Volley', 'Talent of type attack_ranged_multi.', 'attack', '1D6', 'target', 'targetbright', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3026, 'attack_simple', 'Simple Strike', 'Talent of type attack_simple.', 'attack', '1D6', 'target', 'targetbright', '0', '', '0', '0', '', '0', '0', '', '', '', '', '', '', '', '', ''),
	(3027, 'attack_slayer_of_kings', 'Kingslayer Strike', 'Talent of type attack_slayer_of_kings.', 'attack', '1D6', 'target', 'targetbright', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3028, 'attack_stake', 'Stake', 'Talent of type attack_stake.', 'attack', '1D6', 'target', 'targetbright', '5', '50', '1', '3000', '0', '', '0', '0', '', '0', '0', '1', '1', '', '', ''),
	(3029, 'attacker_stat_modifier', 'Clumsy Foes', 'Talent of type attacker_stat_modifier.', '-1', '0', '-1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3030, 'backstab', 'Backstab', 'Talent of type backstab.', '3', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3031, 'ball_up', 'Ball Up', 'Talent of type ball_up.', '6', '1', '', '1', '1', '1', '', '1', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3032, 'barrage', 'Barrage', 'Talent of type barrage.', '1D3', 'attack', '', '2', 'target', 'targetbright', '4', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3033, 'battle_blades', 'Battle Blades', 'Talent of type battle_blades.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3034, 'berserk', 'Berserk', 'Talent of type berserk.', '1', '1D6', '1', '0', '0', '0', '0', '0', '1D3', '1', '0', 'target', 'targetbright', '', '', '0', '', '', '', ''),
	(3035, 'blessing_apply_talent', 'Blessing Of Might', 'Talent of type blessing_apply_talent.', 'attack', 'target', 'targetbright', '25', '25', '25', '25', '25', '25', '25', '25', '3000', '', '', '', '', '', '', '', ''),
	(3036, 'blessing_store', 'Blessing Store', 'Talent of type blessing_store.', '1', '10', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3037, 'blessing_teleport', 'Blessing Of Passage', 'Talent of type blessing_teleport.', 'attack', 'target', 'targetbright', '25', '25', '25', '25', '25', '25', '25', '25', '', '', '', '', '', '', '', '', ''),
	(3038, 'blessing_time_freeze', 'Blessing Of Stillness', 'Talent of type blessing_time_freeze.', 'attack', 'target', 'targetbright', '25', '25', '25', '25', '25', '25', '25', '25', '', '', '', '', '', '', '', '', ''),
	(3039, 'bonus_crit_damage', 'Cruel Blow', 'Talent of type bonus_crit_damage.', '1D3', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3040, 'brain_bursta', 'Brain Burst', 'Talent of type brain_bursta.', 'attack', '1D3', '', '1D3', '', '1D3', '', '1D3', '', '1D3', '', '1D3', '', '', '', '', '', '', '', ''),
	(3041, 'burn_damage', 'Burn Damage', 'Talent of type burn_damage.', 'burn_damage', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3042, 'burn_duration', 'Burn Duration', 'Talent of type burn_duration.', 'burn_duration', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3043, 'careful_move', 'Careful Move', 'Talent of type careful_move.', '1', '1', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3044, 'circlet_of_wrath', 'Circlet Of Wrath', 'Talent of type circlet_of_wrath.', 'target', 'targetbright', '3000', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3045, 'combat_health_leech', 'Life Drain', 'Talent of type combat_health_leech.', '0.5', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3046, 'cursed_toof', 'Cursed Tooth', 'Talent of type cursed_toof.', '-1', '-1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3047, 'damage_magic_users', 'Spellbreaker', 'Talent of type damage_magic_users.', 'target', 'targetbright', 'attack', '', '1D3', '1D6', '5', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3048, 'damage_on_event', 'Bleeding', 'Talent of type damage_on_event.', 'playerturn', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3049, 'damage_others_on_event', 'Thorns', 'Talent of type damage_others_on_event.', 'playerturn', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3050, 'death_by_crit', 'Death By Critical', 'Talent of type death_by_crit.', 'death_by_crit', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3051, 'deathblow', 'Deathblow', 'Talent of type deathblow.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3052, 'dodge', 'Dodge', 'Talent of type dodge.', '6', '0', '1', '', '1', '1', '1', '', '1', '', '', '', '', '', '', '', '', '', '', ''),
	(3053, 'dodge_counter', 'Counter Dodge', 'Talent of type dodge_counter.', '6', '1', '', '1', '1', '1', '', '1', '0', '', '', '', '', '', '', '', '', '', '', ''),
	(3054, 'dodge_move', 'Dodge Step', 'Talent of type dodge_move.', '6', '1', '', '1', '1', '1', '', '1', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3055, 'ead_butt', 'Head Butt', 'Talent of type ead_butt.', 'attack', '1D3', '', '1', '4', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3056, 'endure', 'Endure', 'Talent of type endure.', 'endure', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3057, 'faith_store', 'Faith', 'Talent of type faith_store.', '0', '2', '3000', '8', '10', '3000', '10', '1', '1', '2', '1', '1', '', '', '', '', '', '', '', ''),
	(3058, 'firstattack', 'First Attack', 'Talent of type firstattack.', 'firstattack', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3059, 'frenzy', 'Frenzy', 'Talent of type frenzy.', '3000', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3060, 'gold_finder', 'Gold Finder', 'Talent of type gold_finder.', '1.0', '2.0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3061, 'group_apply_talent', 'Rallying Cry', 'Talent of type group_apply_talent.', 'attack', '3000', '4', '1', 'playerturn', 'target', 'targetbright', '0', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3062, 'group_heal', 'Group Heal', 'Talent of type group_heal.', 'attack', '2', 'target', 'targetbright', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3063, 'heal_on_event', 'Regeneration', 'Talent of type heal_on_event.', 'playerturn', '1', '0', '1', '0', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3064, 'healunit', 'Healing Hands', 'Talent of type healunit.', 'target', 'targetbright', 'attack', '1D6', '0', '0', '0', '0', '1', '0', '0', '', '', '', '', '', '', '', '', ''),
	(3065, 'heartseeker', 'Heartseeker', 'Talent of type heartseeker.', 'heartseeker', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3066, 'herblore', 'Herblore', 'Talent of type herblore.', '1', '1D6', '3', 'target', 'targetbright', 'attack', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3067, 'hunters_eye', 'Hunters Eye', 'Talent of type hunters_eye.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3068, 'ignore_wounds', 'Ignore Wounds', 'Talent of type ignore_wounds.', '6', '', '6', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3069, 'immune_to_poison', 'Immune To Poison', 'Talent of type immune_to_poison.', 'immune_to_poison', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3070, 'inv_damage_single_race', 'Smite Kind', 'Talent of type inv_damage_single_race.', 'attack', '', '', 'target', 'targetbright', '1D6', '5', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3071, 'inv_damage_single_target', 'Smite', 'Talent of type inv_damage_single_target.', 'attack', '', '', 'target', 'targetbright', '1D6', '0', '0', '0', '0', '0', '0', '0', '', '', '', '', '', '', ''),
	(3072, 'inv_dirty_blow', 'Dirty Blow', 'Talent of type inv_dirty_blow.', 'attack', 'target', 'targetbright', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3073, 'inv_leapoffaith', 'Leap Of Faith', 'Talent of type inv_leapoffaith.', 'attack', '', '', 'target', 'targetbright', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3074, 'inv_target_aoe', 'Holy Burst', 'Talent of type inv_target_aoe.', 'attack', '', '', 'target', 'targetbright', '1D3', '0', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3075, 'knocked_down', 'Knocked Down', 'Talent of type knocked_down.', 'knocked_down', '1', '2', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3076, 'leave_dungeon', 'Leave Dungeon', 'Talent of type leave_dungeon.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3077, 'leech', 'Leech', 'Talent of type leech.', 'target', 'targetbright', '3', '3', '1', '0', 'attack', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3078, 'lifestone', 'Lifestone', 'Talent of type lifestone.', 'target', 'targetbright', '0', '1', '', '', '0', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3079, 'magic_resist', 'Magic Resistance', 'Talent of type magic_resist.', '1D6', '5', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3080, 'martial_prowess', 'Martial Prowess', 'Talent of type martial_prowess.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3081, 'mass_projectiles', 'Mass Projectiles', 'Talent of type mass_projectiles.', '1D3', 'attack', '', 'target', 'targetbright', '4', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3082, 'melee_pool', 'Melee Pool', 'Talent of type melee_pool.', '1', '179', '', '', '', '', '', '1D6', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3083, 'mighty_blow', 'Mighty Blow', 'Talent of type mighty_blow.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3084, 'min_health', 'Last Stand', 'Talent of type min_health.', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3085, 'misdirect', 'Misdirect', 'Talent of type misdirect.', 'target', 'targetbright', 'attack', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3086, 'morks_curse', 'Curse', 'Talent of type morks_curse.', '2', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3087, 'move_st', 'Move', 'Talent of type move_st.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3088, 'necromancer_spell_pool', 'Necromancer Spells', 'Talent of type necromancer_spell_pool.', '1', '0', '3000', '0', '0', '0', '2D6', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3089, 'nullify_attacker_strength', 'Nullify Strength', 'Talent of type nullify_attacker_strength.', 'nullify_attacker_strength', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3090, 'overwhelmed', 'Overwhelmed', 'Talent of type overwhelmed.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3091, 'poison', 'Poison', 'Talent of type poison.', 'poison', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3092, 'poisoned', 'Poisoned', 'Talent of type poisoned.', 'poisoned', '1', '2', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3093, 'powerstore', 'Power Store', 'Talent of type powerstore.', '1D6', '0', '2', '2', '2', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3094, 'projectile_magic', 'Fire Dart', 'Talent of type projectile_magic.', '1D6', 'attack', '', '1', '4', 'target', 'targetbright', '', '0', '0', '0', '0', '0', '1', '1', '0', '', '', '', ''),
	(3095, 'pulp', 'Pulp', 'Talent of type pulp.', '3000', '1', 'target', 'targetbright', 'attack', '1', '1D3', '1', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3096, 'q09_objective_room', 'Objective Room Guard', 'Talent of type q09_objective_room.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3097, 'quiver', 'Quiver', 'Talent of type quiver.', '6', '3000', '1', '', '', '0', '6', '', '0', '0', '', '', '', '', '', '', '', '', '', ''),
	(3098, 'ranged_pool', 'Ranged Pool', 'Talent of type ranged_pool.', '1', '3023', '', '', '', '', '', '1D6', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3099, 'ranged_web', 'Web Shot', 'Talent of type ranged_web.', 'web', '1D3', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3100, 'reaction_strike', 'Reaction Strike', 'Talent of type reaction_strike.', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3101, 'reroll_attack', 'Reroll Attack', 'Talent of type reroll_attack.', 'targetbright', '1', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3102, 'resurrect', 'Resurrection', 'Talent of type resurrect.', 'attack', 'attack', '1D3', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3103, 'ring_of_jade', 'Ring Of Jade', 'Talent of type ring_of_jade.', '1D3', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3104, 'self_aoe', 'Whirlwind', 'Talent of type self_aoe.', 'target', 'targetbright', '1D3', '0', '0', '7', '7', '0', 'attack', '1', '1', '0', '1', '0', '', '', '', '', '', ''),
	(3105, 'shadowbolt', 'Shadow Bolt', 'Talent of type shadowbolt.', '1D6', 'target', 'targetbright', 'attack', '', '', '1', '1', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3106, 'shoot_and_move', 'Shoot And Move', 'Talent of type shoot_and_move.', 'shoot_and_move', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3107, 'sleep', 'Sleep', 'Talent of type sleep.', 'target', 'targetbright', 'attack', '1D6', '4', '3000', '0', '1', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3108, 'spell_pool', 'Spell Pool', 'Talent of type spell_pool.', '2', '0', '0', '0', '0', '0', '0', '0', '0', '0', '0', '0', '3094', '2D6', '0', '', '', '', '', ''),
	(3109, 'stat_dependence', 'Stat Dependence', 'Talent of type stat_dependence.', '3', '6', '1', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3110, 'stat_mod_in_room_type', 'Room Fighter', 'Talent of type stat_mod_in_room_type.', '4', '1', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(663, 'stat_modifier_breakable', 'Webbed', 'Talent of type stat_modifier_breakable.', 'playerturn', '1D6', '4', '', '-1', '0', '0', '0', '0', '0', '0', '0', '0', '0', '0', '0', '0', '0', '0', ''),
	(3112, 'switch_to_hit_property', 'Switch To Hit', 'Talent of type switch_to_hit_property.', 'switch_to_hit_property', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3113, 'teleport', 'Teleport', 'Talent of type teleport.', '3', 'target', 'targetbright', 'attack', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3114, 'timed_proxy', 'Timed Gift', 'Talent of type timed_proxy.', '3000', '1', 'target', 'targetbright', 'attack', '3', '1', '1', '1', '1', '1', '0', '0', '0', '0', '0', '0', '', '1', '0'),
	(3115, 'timed_proxy_dot', 'Burning Touch', 'Talent of type timed_proxy_dot.', '3000', 'target', 'targetbright', 'attack', 'burn_damage', 'burn_duration', '3', '1', '1', '1', '1', '0', '1', '0', '0', '0', '', '2', '1', ''),
	(3116, 'training_cost_reduction', 'Training Cost', 'Talent of type training_cost_reduction.', 'training_cost_reduction', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3117, 'value', 'Value', 'Talent of type value.', 'value', '1', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3118, 'vanish', 'Vanish', 'Talent of type vanish.', 'attack', 'target', 'targetbright', '3000', '', '', '1', '0', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3119, 'voidmaster', 'Voidmaster', 'Talent of type voidmaster.', 'attack', '1', 'target', 'targetbright', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3120, 'waaagh', 'War Cry', 'Talent of type waaagh.', 'attack', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3121, 'weakened', 'Weakened', 'Talent of type weakened.', 'weakened', '1', '2', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', ''),
	(3122, 'web', 'Web', 'Talent of type web.', '1D6+S', '5', 'web', '1', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');

-- the poisoned state the poison talents hand out names its responder
UPDATE Talents SET p1='poisoned', p2='1', p3='2' WHERE id=32;

-- Blue quests
-- 233 offers the blue quest when the party leaves a settlement (MetaGameStateNewBlueQuest): taking it leads to 234,
-- the gold the party puts up (gen_select_gold_amount: caption, 3 reels, no next event); walking on puts up nothing, and
-- the offer is declined. 236 and 237 tell how it ended (MetaGameStateFinishedBlueQuest: failed, or won with
-- <blue_quest_reward> gold)
INSERT INTO Events (id, event_type, p1, p2, p3, p4, p5, p6, p7) VALUES
	(233, 'gen_text_decision', 'BLUE_QUEST_OFFER_TITLE', 'BLUE_QUEST_OFFER_TEXT', 'BLUE_QUEST_TAKE', '234', '', 'BLUE_QUEST_WALK_ON', '0');
INSERT INTO Events (id, event_type, p1, p2, p3, p4) VALUES
	(234, 'gen_select_gold_amount', 'BLUE_QUEST_STAKE', '3', '0', ''),
	(236, 'gen_text_large', 'BLUE_QUEST_FAILED_TITLE', 'BLUE_QUEST_FAILED_TEXT', 'LOC_CONTINUE', '0'),
	(237, 'gen_text_large', 'BLUE_QUEST_SUCCESS_TITLE', 'BLUE_QUEST_SUCCESS_TEXT', 'LOC_CONTINUE', '0');

-- Resurrection
-- the resurrection talent costs its caster one power; the wounds it gives back (p3) are a plain number, as its
-- constructor reads them
INSERT INTO linkTalentMetadata (talent_id, magic_type, one_time_use, mana_cost) VALUES
	(3102, 0, 0, 1);
UPDATE Talents SET p3 = '2' WHERE id = 3102;

-- The quests' events
-- the rest of the events the quests' layouts name. Where a room's monsters appear on discovery with no 22/23 beside
-- them, the event is the spawn itself (dun_spawn_monsters, p1 1 a room's monsters, 2 the objective room's); every other
-- one is a page of text: a quest's opening (event_intro), what the party sees as a room opens (beside the spawn), or
-- what it finds once a room is cleared (completion events).
INSERT INTO Events (id, event_type, p1, p2, p3, p4) VALUES
	(57, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(7, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(24, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '85'), -- QuestQ03's objective room cleared: its fight marked complete (85) as the page is closed
	(30, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(31, 'dun_spawn_monsters', '2', '', '', ''),
	(213, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(214, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(218, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '85'), -- QuestQ02's objective room cleared: its fight marked complete (85); the party may leave
	(240, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(242, 'dun_spawn_monsters', '1', '', '', ''),
	(244, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(361, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(362, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(366, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(368, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(369, 'dun_spawn_monsters', '1', '', '', ''), -- QuestQ07's and QuestQS01's bosses (1040, 369): their quests name no objective table, so a room's
	(383, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(384, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(385, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(386, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(390, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(395, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(396, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(397, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(398, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(403, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(405, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(406, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(407, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(408, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(409, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(411, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(412, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(413, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(415, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(428, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(461, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(462, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(466, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(468, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(537, 'dun_spawn_monsters', '1', '', '', ''),
	(538, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(545, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(555, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(557, 'dun_spawn_monsters', '1', '', '', ''),
	(559, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(564, 'dun_spawn_monsters', '1', '', '', ''),
	(567, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(572, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(579, 'dun_spawn_monsters', '2', '', '', ''),
	(584, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(745, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(746, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(1025, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(1027, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(1030, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(1040, 'dun_spawn_monsters', '1', '', '', ''),
	(1209, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(1211, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(1212, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0'),
	(1290, 'gen_text_large', 'EVENTROWS_INTRO_TITLE', 'EVENTROWS_INTRO_TEXT', 'LOC_CONTINUE', '0'),
	(1291, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(1292, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(1293, 'gen_text_large', 'EVENTROWS_DISCOVER_TITLE', 'EVENTROWS_DISCOVER_TEXT', 'LOC_CONTINUE', '0'),
	(1294, 'gen_text_large', 'EVENTROWS_CLEARED_TITLE', 'EVENTROWS_CLEARED_TEXT', 'LOC_CONTINUE', '0');

-- [dungeon-play-2] rows
-- the yew bow the waywatcher starts with shoots (3023 the bow shot); the fire dart (3094) is a learned spell (talent
-- category 3, shown on the selected unit's talent slots) that costs its caster one power
INSERT INTO linkItemTalent (item_id, talent_id, talent_group) VALUES
	(386, 3023, 0);
INSERT INTO linkTalentMetadata (talent_id, magic_type, one_time_use, mana_cost) VALUES
	(3094, 0, 0, 1);
UPDATE Talents SET talent_category_id = 3 WHERE id = 3094;

-- [bluequest-2] rows
-- 238 is the outro a rumour-mill dungeon (a blue quest's) sets when its objective room is won; played on the map
INSERT INTO Events (id, event_type, p1, p2, p3, p4) VALUES
	(238, 'gen_text_large', 'WHITE_QUEST_OUTRO_TITLE', 'WHITE_QUEST_OUTRO_TEXT', 'LOC_CONTINUE', '0');

-- The undead
-- the undead a rumour-mill dungeon may be given (denizens 4 skeletons and their necromancer, 5 zombies and their
-- vampire; race 10 the undead), fighting with the same melee attack as the other monsters
INSERT INTO CharacterSheets (id, display_name, kit_name, race_id, gold, xp, move, weapon_skill, ballistic_skill, strength, damage_dice, toughness, wounds, initiative, attacks, luck, willpower, wisdom, escape_pinning, ranged_attacks, is_enemy) VALUES
	(506, 'MONSTER_506', 'skeleton_warrior', 10, 4, 12, 4, 2, 5, 3, 1, 4, '3', 2, '1', 0, 2, 0, 0, '0', 1),
	(507, 'MONSTER_507', 'necromancer_adept', 10, 40, 90, 4, 3, 4, 3, 1, 3, '2D6+2', 3, '1', 0, 5, 0, 0, '0', 1),
	(508, 'MONSTER_508', 'zombie_shambler', 10, 3, 10, 3, 2, 6, 3, 1, 3, '4', 1, '1', 0, 1, 0, 0, '0', 1),
	(509, 'MONSTER_509', 'vampire_lord', 10, 50, 100, 5, 4, 4, 4, 2, 4, '2D6+4', 4, '2', 0, 5, 0, 0, '0', 1);
INSERT INTO linkCharacterTalent (character_id, talent_id, use_weighting) VALUES
	(506, 179, 0),
	(507, 179, 0),
	(508, 179, 0),
	(509, 179, 0);
INSERT INTO MonsterTable (id, level, is_objective, denizens_id, filter, csid_1, count_1, csid_2, count_2) VALUES
	(61, 1, 0, 4, '', 506, '1D3+1', 0, ''),
	(62, 2, 0, 4, '', 506, '1D3+1', 0, ''),
	(63, 3, 0, 4, '', 506, '1D3+2', 0, ''),
	(64, 4, 0, 4, '', 506, '1D3+2', 0, ''),
	(65, 5, 0, 4, '', 506, '1D3+3', 0, ''),
	(66, 6, 0, 4, '', 506, '1D3+3', 0, ''),
	(67, 7, 0, 4, '', 506, '1D3+4', 0, ''),
	(68, 8, 0, 4, '', 506, '1D3+4', 0, ''),
	(71, 1, 1, 4, '', 507, '1', 506, '1D3+0'),
	(72, 2, 1, 4, '', 507, '1', 506, '1D3+1'),
	(73, 3, 1, 4, '', 507, '1', 506, '1D3+1'),
	(74, 4, 1, 4, '', 507, '1', 506, '1D3+2'),
	(75, 5, 1, 4, '', 507, '1', 506, '1D3+2'),
	(76, 6, 1, 4, '', 507, '1', 506, '1D3+3'),
	(77, 7, 1, 4, '', 507, '1', 506, '1D3+3'),
	(78, 8, 1, 4, '', 507, '1', 506, '1D3+4'),
	(81, 1, 0, 5, '', 508, '1D3+1', 0, ''),
	(82, 2, 0, 5, '', 508, '1D3+1', 0, ''),
	(83, 3, 0, 5, '', 508, '1D3+2', 0, ''),
	(84, 4, 0, 5, '', 508, '1D3+2', 0, ''),
	(85, 5, 0, 5, '', 508, '1D3+3', 0, ''),
	(86, 6, 0, 5, '', 508, '1D3+3', 0, ''),
	(87, 7, 0, 5, '', 508, '1D3+4', 0, ''),
	(88, 8, 0, 5, '', 508, '1D3+4', 0, ''),
	(91, 1, 1, 5, '', 509, '1', 508, '1D3+0'),
	(92, 2, 1, 5, '', 509, '1', 508, '1D3+1'),
	(93, 3, 1, 5, '', 509, '1', 508, '1D3+1'),
	(94, 4, 1, 5, '', 509, '1', 508, '1D3+2'),
	(95, 5, 1, 5, '', 509, '1', 508, '1D3+2'),
	(96, 6, 1, 5, '', 509, '1', 508, '1D3+3'),
	(97, 7, 1, 5, '', 509, '1', 508, '1D3+3'),
	(98, 8, 1, 5, '', 509, '1', 508, '1D3+4');

-- Quests given at settlements
-- a settlement gives the story quest it hosts as the party arrives (SettlementStateGiveQuest): the quest's
-- give_quest_event_id, a quest update (gen_quest_update: p1 the quest, p2 its new WQQuestStatus, 3 started: the quest is
-- taken, and given only once), after which the map shows the quest's place. Quest 3 (Grey Hill, 85) is given at Millbrook (37), quest 1 at Ashford (40),
-- for the cellar (45) a week's walk from Ashford.
INSERT INTO Events (id, event_type, p1, p2) VALUES
	(5000, 'gen_quest_update', '3', '3'),
	(5001, 'gen_quest_update', '1', '3');
INSERT INTO MapLocation (id, Type, map_region_id, display_name, x, y, reveal_texture, reveal_size_x) VALUES
	(45, 5, 1, 'MAP_LOCATION_45', 10.0, -6.0, 'reveal_round', 128);
INSERT INTO linkLocationNetwork (start_location_id, end_location_id, distance, spline_point_1) VALUES
	(40, 45, 1, ''),
	(45, 40, 1, '');

-- The journal's pages
-- the journal's pages the code names: the settlement (26, the square's page, over the places' pages that
-- SettlementStateHome unlocks as the party enters them) and combat (what a fight or a move unlocks: 4 a warrior left
-- alone in a room, 11 pinned, 15 knocked down, 41 deathblow, 52 a critical, 187 poison, 191 fatigue); each page counts
-- for the journal's 'X / Y collected'
INSERT INTO JournalContents (id, parent_id, page_id, display_name, subpage_order, track_progress) VALUES
	(100, 0, 26, 'JOURNAL_SETTLEMENT', 4, 1),
	(101, 100, 31, 'SETTLEMENT_LOCATION_MARKET', 1, 1),
	(102, 100, 179, 'SETTLEMENT_LOCATION_ADVENTURERS_GUILD', 2, 1),
	(103, 100, 180, 'SETTLEMENT_LOCATION_TRAINING_GROUNDS', 3, 1),
	(104, 100, 127, 'SETTLEMENT_LOCATION_TELEPORTER', 4, 1),
	(105, 100, 28, 'SETTLEMENT_LOCATION_TEMPLE', 5, 1),
	(106, 100, 129, 'SETTLEMENT_LOCATION_TROLLSLAYER_SHRINE', 6, 1),
	(107, 100, 128, 'SETTLEMENT_LOCATION_TEMPLE_OF_SIGMAR', 7, 1),
	(110, 0, 0, 'JOURNAL_COMBAT', 5, 1),
	(111, 110, 4, 'JOURNAL_ALONE', 1, 1),
	(112, 110, 11, 'JOURNAL_PINNED', 2, 1),
	(113, 110, 15, 'JOURNAL_KNOCKED_DOWN', 3, 1),
	(114, 110, 41, 'JOURNAL_DEATHBLOW', 4, 1),
	(115, 110, 52, 'JOURNAL_CRITICAL', 5, 1),
	(116, 110, 187, 'JOURNAL_POISON', 6, 1),
	(117, 110, 191, 'JOURNAL_FATIGUE', 7, 1);

INSERT INTO JournalPages (id, page_type, journal_entry) VALUES
	(26, 3, 'JOURNAL_SETTLEMENT_TEXT'),
	(31, 3, 'JOURNAL_MARKET_TEXT'),
	(179, 3, 'JOURNAL_GUILD_TEXT'),
	(180, 3, 'JOURNAL_TRAINING_TEXT'),
	(127, 3, 'JOURNAL_TELEPORTER_TEXT'),
	(28, 3, 'JOURNAL_TEMPLE_TEXT'),
	(129, 3, 'JOURNAL_SHRINE_TEXT'),
	(128, 3, 'JOURNAL_HAMMER_TEMPLE_TEXT'),
	(4, 3, 'JOURNAL_ALONE_TEXT'),
	(11, 3, 'JOURNAL_PINNED_TEXT'),
	(15, 3, 'JOURNAL_KNOCKED_DOWN_TEXT'),
	(41, 3, 'JOURNAL_DEATHBLOW_TEXT'),
	(52, 3, 'JOURNAL_CRITICAL_TEXT'),
	(187, 3, 'JOURNAL_POISON_TEXT'),
	(191, 3, 'JOURNAL_FATIGUE_TEXT');

-- the settlement's random chains (event_category 2), one of which may run as the party comes back from the temple,
-- the shrines, the runesmith or the training grounds (SettlementStateEvent: <selected_warrior> is the warrior chosen on
-- the square): a found purse, given back for 25 gold or kept for nothing (5200), and a pedlar's coil of rope (5210)
INSERT INTO Events (id, event_type, event_category, is_random_event_chain_start, p1, p2, p3, p4, p5, p6, p7) VALUES
	(5200, 'gen_text_decision', 2, 1, 'SETTLEMENT_PURSE_TITLE', 'SETTLEMENT_PURSE_TEXT', 'SETTLEMENT_PURSE_RETURN', '5201', '', 'SETTLEMENT_PURSE_KEEP', '5203'),
	(5201, 'gen_text_large', 0, 0, 'SETTLEMENT_PURSE_TITLE', 'SETTLEMENT_PURSE_THANKS_TEXT', 'LOC_CONTINUE', '5202', '', '', ''),
	(5202, 'gen_receive_item', 0, 0, '0', '25', '0', '', '', '', ''),
	(5203, 'gen_text_large', 0, 0, 'SETTLEMENT_PURSE_TITLE', 'SETTLEMENT_PURSE_KEPT_TEXT', 'LOC_CONTINUE', '0', '', '', ''),
	(5210, 'gen_text_large', 2, 1, 'SETTLEMENT_PEDLAR_TITLE', 'SETTLEMENT_PEDLAR_TEXT', 'LOC_CONTINUE', '5211', '', '', ''),
	(5211, 'gen_receive_item', 0, 0, '150', '0', '0', '', '', '', '');

-- The last quest and victory
-- the last story quest (35, QuestQ25) is given at Southmere (15, the Southfold) after the town's other quests; its
-- dungeon (50) is two weeks away.
-- Its objective room's monsters are the tables the quest names for its themes (1044 fire and ice, 1029 the lair, 1042
-- before the theme is chosen); winning it gives item 1063 and the outro page 1295, and ends the campaign.
INSERT INTO Quests (id, display_name, map_location_id, associated_settlement_id, minimum_level, dungeon_generator, quest_tier, give_quest_event_id) VALUES
	(35, 'QUEST_NAME_35', 50, 15, 6, 'QuestQ25', 7, 5300);
INSERT INTO MapLocation (id, Type, map_region_id, display_name, x, y, reveal_texture, reveal_size_x) VALUES
	(50, 5, 2, 'MAP_LOCATION_50', -10.0, -5.0, 'reveal_round', 128);
INSERT INTO linkLocationNetwork (start_location_id, end_location_id, distance, spline_point_1) VALUES
	(15, 50, 2, ''),
	(50, 15, 2, '');
INSERT INTO Events (id, event_type, p1, p2, p3, p4) VALUES
	(5300, 'gen_quest_update', '35', '3', '', ''),
	(1295, 'gen_text_large', 'FINAL_QUEST_OUTRO_TITLE', 'FINAL_QUEST_OUTRO_TEXT', 'LOC_CONTINUE', '0');
INSERT INTO MonsterTable (id, level, is_objective, denizens_id, filter, csid_1, count_1, csid_2, count_2) VALUES
	(1029, 0, 1, 2, '', 502, '1', 500, '1D3+2'),
	(1042, 0, 1, 2, '', 502, '1', 501, '2'),
	(1044, 0, 1, 2, '', 502, '1', 501, '1D3');
INSERT INTO Items (id, name, display_name, description, rp_description, mesh_name, gold, gold_sell_value, uses_size_max, is_consumed, equip_type_id, item_quality_id, is_vendor_item, is_trashable) VALUES
	(1063, 'victors_laurel', 'Victor''s Laurel', 'A wreath of bronze leaves, given to those who end the long road.', 'Every leaf is stamped with a name.', 'victors_laurel', 500, 250, 1, 0, 12, 3, 0, 0);
INSERT INTO linkItemCanEquip (item_id, hero_type_id) VALUES
	(1063, 1),
	(1063, 2),
	(1063, 3),
	(1063, 4);

-- Magic
-- the schools of magic (OverlayBuyMagic) spend a magic point on these: 3000 raises every fallen warrior with p1 wounds
-- (dun_resurrect_party), 3002 strikes every enemy on the board for p1 (dun_damage_enemies), 3003 multiplies the gold the
-- dungeon's kills pay by p1 (dun_set_loot_multiplier: the dungeon blackboard's loot_multiplier); p2 the next event
INSERT INTO Events (id, event_type, p1, p2) VALUES
	(3000, 'dun_resurrect_party', '4', '0'),
	(3002, 'dun_damage_enemies', '1D6', '0'),
	(3003, 'dun_set_loot_multiplier', '2', '0');

-- the wizards' starting abilities (GlobalMembersWarriorHelper.GiveUnitStartingAbilities: grey wizard 24, 49, 36, high
-- mage 75, 78, 81, fire mage 1002, 1003, 1004): the power their spells are paid from (3093) and two learned spells, the
-- fire dart (3094) and a mending touch (3200, healunit: a wounded friend heals p4, for one power). Their spell pools
-- (28, 1: p2..p13 the spells a roll of p14 picks) name the two.
INSERT INTO Talents (id, base_talent_name, display_name, description, talent_category_id, p1, p2, p4) VALUES
	(3200, 'healunit', 'TALENT_3200', 'TALENT_3200_DESCRIPTION', 3, 'target', 'targetbright', '1D6');
INSERT INTO linkTalentMetadata (talent_id, magic_type, one_time_use, mana_cost) VALUES
	(3200, 0, 0, 1);
INSERT INTO Abilities (id, talent_id, display_name) VALUES
	(24, 3093, 'Power Store'), (49, 3094, 'Fire Dart'), (36, 3200, 'TALENT_3200'),
	(75, 3093, 'Power Store'), (78, 3094, 'Fire Dart'), (81, 3200, 'TALENT_3200'),
	(1002, 3093, 'Power Store'), (1003, 3094, 'Fire Dart'), (1004, 3200, 'TALENT_3200');
UPDATE Talents SET p2 = '3094', p3 = '3200', p4 = '3094', p5 = '3200', p6 = '3094', p7 = '3200', p8 = '3094',
	p9 = '3200', p10 = '3094', p11 = '3200', p12 = '3094', p13 = '3200', p14 = '2D6' WHERE id IN (28, 1);

-- Story quests
-- every story quest has its dungeon in its region, a road or two from the settlement that gives it (a quest update,
-- 5400 + the quest's id, marking it started): the Lowmarch's 9 and 10 (46, 47) from Millbrook and 2 (48) from Ashford,
-- the Westvale's 25 to 32 (96 to 103) from Westgate, the Southfold's 11, 12 and 14 (51 to 53) from Southmere..
INSERT INTO Quests (id, display_name, map_location_id, associated_settlement_id, minimum_level, dungeon_generator, quest_tier, give_quest_event_id) VALUES
	(14, 'QUEST_NAME_14', 53, 15, 6, 'QuestQ08', 6, 5414),
	(12, 'QUEST_NAME_12', 52, 15, 5, 'QuestQ07', 5, 5412),
	(11, 'QUEST_NAME_11', 51, 15, 4, 'QuestQ06', 4, 5411);
INSERT INTO MapLocation (id, Type, map_region_id, display_name, x, y, reveal_texture, reveal_size_x) VALUES
	(46, 5, 1, 'MAP_LOCATION_46', -6.0, 3.0, 'reveal_round', 128),
	(47, 5, 1, 'MAP_LOCATION_47', -6.0, 1.0, 'reveal_round', 128),
	(48, 5, 1, 'MAP_LOCATION_48', 7.0, -1.0, 'reveal_round', 128),
	(96, 5, 4, 'MAP_LOCATION_96', 11.0, 12.0, 'reveal_round', 128),
	(97, 5, 4, 'MAP_LOCATION_97', 10.0, 13.0, 'reveal_round', 128),
	(98, 5, 4, 'MAP_LOCATION_98', 8.0, 13.0, 'reveal_round', 128),
	(99, 5, 4, 'MAP_LOCATION_99', 7.0, 12.0, 'reveal_round', 128),
	(100, 5, 4, 'MAP_LOCATION_100', 7.0, 10.0, 'reveal_round', 128),
	(101, 5, 4, 'MAP_LOCATION_101', 8.0, 9.0, 'reveal_round', 128),
	(102, 5, 4, 'MAP_LOCATION_102', 10.0, 9.0, 'reveal_round', 128),
	(103, 5, 4, 'MAP_LOCATION_103', 11.0, 10.0, 'reveal_round', 128),
	(51, 5, 2, 'MAP_LOCATION_51', -14.0, -3.0, 'reveal_round', 128),
	(52, 5, 2, 'MAP_LOCATION_52', -14.0, -5.0, 'reveal_round', 128),
	(53, 5, 2, 'MAP_LOCATION_53', -12.0, -6.0, 'reveal_round', 128);
INSERT INTO linkLocationNetwork (start_location_id, end_location_id, distance, spline_point_1) VALUES
	(37, 46, 1, ''), (46, 37, 1, ''),
	(37, 47, 2, ''), (47, 37, 2, ''),
	(40, 48, 1, ''), (48, 40, 1, ''),
	(95, 96, 1, ''), (96, 95, 1, ''),
	(95, 97, 1, ''), (97, 95, 1, ''),
	(95, 98, 1, ''), (98, 95, 1, ''),
	(95, 99, 2, ''), (99, 95, 2, ''),
	(95, 100, 1, ''), (100, 95, 1, ''),
	(95, 101, 2, ''), (101, 95, 2, ''),
	(95, 102, 1, ''), (102, 95, 1, ''),
	(95, 103, 2, ''), (103, 95, 2, ''),
	(15, 51, 1, ''), (51, 15, 1, ''),
	(15, 52, 1, ''), (52, 15, 1, ''),
	(15, 53, 2, ''), (53, 15, 2, '');
INSERT INTO Events (id, event_type, p1, p2) VALUES
	(5402, 'gen_quest_update', '2', '3'),
	(5409, 'gen_quest_update', '9', '3'),
	(5410, 'gen_quest_update', '10', '3'),
	(5411, 'gen_quest_update', '11', '3'),
	(5412, 'gen_quest_update', '12', '3'),
	(5414, 'gen_quest_update', '14', '3'),
	(5425, 'gen_quest_update', '25', '3'),
	(5426, 'gen_quest_update', '26', '3'),
	(5427, 'gen_quest_update', '27', '3'),
	(5428, 'gen_quest_update', '28', '3'),
	(5429, 'gen_quest_update', '29', '3'),
	(5430, 'gen_quest_update', '30', '3'),
	(5431, 'gen_quest_update', '31', '3'),
	(5432, 'gen_quest_update', '32', '3');
