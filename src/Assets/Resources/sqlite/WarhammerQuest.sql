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
