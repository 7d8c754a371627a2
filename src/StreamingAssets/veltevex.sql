-- Save database of a new game: the tables of src/Models/DB and the smallest content for every job.
-- Scene facts this data assumes:
-- * 8 tower slots. MapView.TowerSlotList[i] holds slot i+1 (TowerListView pairs user_tower_slot rows
--   in table order; TutorialView reads TowerViewList[slot-1]). Slots 4 and 8 start locked. The
--   tutorials open slot 5 (Wave1) and slot 2 (Wave3), and point at slot 7 (Wave2SkillCast). Slot 5
--   sits on the lowest row, so the first tower guards the floor of Waypoint_9..12 and the way out.
-- * Obstacles "Obstacle_2", "Obstacle_3", "Obstacle_7": the suffix is the Waypoint_<n> the obstacle
--   blocks (MapView.IsBlocked). Blocking 2 and 3 keeps Middle/Hero enemies off Waypoint_1 and _4.
-- * Enemies 1 Small, 2 Middle (summons 5), 3 Hero (map boss, FreezeTower), 4 Special, 5 Static.
-- * Towers 1 Common Normal, 2 Rare Buff, 3 Epic Normal, 4 Legendary Special (bundle tower),
--   5 and 6 Rare Special (Stun, DefenceBreak).
-- * The scene has the effect prefabs Tower<id>Attack, Tower<id>Skill, Enemy<id>Attack, Enemy<id>Skill
--   and PlayerSkill<id> for ids up to 20. Map images Textures/map_1, map_2.
-- * Ranges are map-local units (TowerView: slot localPosition to enemy localPosition; EnemyView:
--   enemy to obstacle localPosition). Enemy-skill target range is measured from the enemy to the
--   TowerView's own localPosition (0 under its slot), hence the hero skill range of 20.
--   Radii (impact_radius, player skill radius, buff range) are scaled by 66.5 into world space.

CREATE TABLE "achievement" ("achievement_id" INTEGER PRIMARY KEY AUTOINCREMENT, "achievement_type" TEXT, "amount" INTEGER, "reward_currency_type" TEXT, "reward_currency_amount" INTEGER, "icon" TEXT);
CREATE TABLE "bonus" ("bonus_id" INTEGER PRIMARY KEY AUTOINCREMENT, "bonus_type" TEXT, "base_amount" INTEGER, "factor" REAL, "wave_count" INTEGER, "duration" INTEGER, "weight" INTEGER);
CREATE TABLE "enemy" ("enemy_id" INTEGER PRIMARY KEY AUTOINCREMENT, "order" INTEGER, "enemy_type" TEXT, "icon" TEXT);
CREATE TABLE "enemy_skill" ("enemy_skill_id" INTEGER PRIMARY KEY AUTOINCREMENT, "enemy_id" INTEGER, "icon" TEXT, "enemy_skill_type" TEXT, "standby_speed" REAL, "speed" REAL, "range" REAL, "amount" REAL, "impact_radius" REAL, "duration" INTEGER);
CREATE TABLE "enemy_text" ("enemy_text_id" INTEGER PRIMARY KEY AUTOINCREMENT, "enemy_id" INTEGER, "enemy_text_type" TEXT, "text_en" TEXT, "text_zhtw" TEXT, "text_zhcn" TEXT);
CREATE INDEX "enemy_text_enemy_id" ON "enemy_text" ("enemy_id");
CREATE INDEX "enemy_text_enemy_text_type" ON "enemy_text" ("enemy_text_type");
CREATE TABLE "enemy_wave" ("enemy_wave_id" INTEGER PRIMARY KEY AUTOINCREMENT, "map_id" INTEGER, "wave" INTEGER, "enemy_type" TEXT, "enemy_id" INTEGER, "summoner_id" INTEGER, "summon_weight" INTEGER, "health" INTEGER, "defence" REAL, "movement_speed" INTEGER, "attack" INTEGER, "speed" REAL, "range" REAL, "hero_action_type" TEXT, "coin_drop_amount" INTEGER, "orb_drop_chance" REAL, "orb_drop_amount" INTEGER, "gem_drop_chance" REAL);
CREATE INDEX "enemy_wave_map_id" ON "enemy_wave" ("map_id");
CREATE INDEX "enemy_wave_wave" ON "enemy_wave" ("wave");
CREATE TABLE "general_config" ("general_config_id" INTEGER PRIMARY KEY AUTOINCREMENT, "key" TEXT, "value" REAL);
CREATE TABLE "initial_config" ("initial_config_id" INTEGER PRIMARY KEY AUTOINCREMENT, "initial_coin" INTEGER, "initial_gem" INTEGER, "initial_orb" INTEGER);
CREATE TABLE "map" ("map_id" INTEGER PRIMARY KEY AUTOINCREMENT, "unlock_map_id" INTEGER, "is_hard_mode" INTEGER, "boss_enemy_id" INTEGER, "image_name" TEXT);
CREATE TABLE "obstacle" ("obstacle_id" INTEGER PRIMARY KEY AUTOINCREMENT, "slot" INTEGER, "health" INTEGER);
CREATE INDEX "obstacle_slot" ON "obstacle" ("slot");
CREATE TABLE "other_text" ("other_text_id" INTEGER PRIMARY KEY AUTOINCREMENT, "other_text_type" TEXT, "reference_id" INTEGER, "text_en" TEXT, "text_zhtw" TEXT, "text_zhcn" TEXT);
CREATE INDEX "other_text_other_text_type" ON "other_text" ("other_text_type");
CREATE INDEX "other_text_reference_id" ON "other_text" ("reference_id");
CREATE TABLE "player_skill" ("player_skill_id" INTEGER PRIMARY KEY AUTOINCREMENT, "order" INTEGER, "icon" TEXT, "player_skill_type" TEXT, "unlock_wave" INTEGER, "disabled" INTEGER);
CREATE TABLE "player_skill_upgrade" ("player_skill_upgrade_id" INTEGER PRIMARY KEY AUTOINCREMENT, "player_skill_id" INTEGER, "level" INTEGER, "upgrade_currency_type" TEXT, "upgrade_currency_amount" INTEGER, "amount" REAL, "radius" REAL, "duration" REAL, "cooldown_time" INTEGER);
CREATE INDEX "player_skill_upgrade_player_skill_id" ON "player_skill_upgrade" ("player_skill_id");
CREATE INDEX "player_skill_upgrade_level" ON "player_skill_upgrade" ("level");
CREATE TABLE "retry_config" ("retry_count" INTEGER PRIMARY KEY AUTOINCREMENT, "gem_cost" INTEGER);
CREATE TABLE "salesman_offer" ("salesman_offer_id" INTEGER PRIMARY KEY AUTOINCREMENT, "offer_type" TEXT, "coin_converesion_rate" INTEGER, "min_coin_cost" INTEGER, "max_coin_cost" INTEGER, "weight" INTEGER);
CREATE TABLE "schedule_notification" ("schedule_notification_id" INTEGER PRIMARY KEY AUTOINCREMENT, "text_en" TEXT, "text_zhtw" TEXT, "text_zhcn" TEXT);
CREATE TABLE "store_product" ("store_product_id" INTEGER PRIMARY KEY AUTOINCREMENT, "order" INTEGER, "name" TEXT, "product_type" TEXT, "duration" INTEGER, "amount" REAL, "factor" REAL, "flag_type" TEXT, "description" TEXT, "sku" TEXT, "purchase_type" TEXT, "purchase_cost" REAL, "icon" TEXT, "bundle_duration" INTEGER, "bundle_value" TEXT, "bundle_discount" TEXT);
CREATE INDEX "store_product_product_type" ON "store_product" ("product_type");
CREATE TABLE "store_product_bundle" ("store_product_bundle_id" INTEGER PRIMARY KEY AUTOINCREMENT, "store_product_id" INTEGER, "coin_amount" INTEGER, "gem_amount" INTEGER, "tower_id" INTEGER);
CREATE INDEX "store_product_bundle_coin_amount" ON "store_product_bundle" ("coin_amount");
CREATE TABLE "tower" ("tower_id" INTEGER PRIMARY KEY AUTOINCREMENT, "tower_type" TEXT, "gacha_level_bonus_type" TEXT, "growth_type" TEXT, "rarity" TEXT, "gacha_weight" INTEGER);
CREATE TABLE "tower_gacha_level" ("tower_gacha_level_id" INTEGER PRIMARY KEY AUTOINCREMENT, "rarity" TEXT, "level" INTEGER, "piece_count" INTEGER, "normal_multiplier" REAL, "buff_multiplier" REAL, "special_multiplier" REAL);
CREATE TABLE "tower_gacha_sequence" ("tower_gacha_sequence_id" INTEGER PRIMARY KEY AUTOINCREMENT, "sequence" INTEGER, "tower_id" INTEGER);
CREATE TABLE "tower_skill" ("tower_id" INTEGER PRIMARY KEY, "tower_skill_type" TEXT, "aoe_type" TEXT, "range" REAL, "speed" REAL, "impact_radius" REAL, "attack_multiplier" REAL, "amount" REAL, "duration" REAL, "icon" TEXT);
CREATE TABLE "tower_slot" ("tower_slot_id" INTEGER PRIMARY KEY AUTOINCREMENT, "slot" INTEGER, "unlock_order" INTEGER);
CREATE INDEX "tower_slot_slot" ON "tower_slot" ("slot");
CREATE TABLE "tower_text" ("tower_text_id" INTEGER PRIMARY KEY AUTOINCREMENT, "tower_id" INTEGER, "tower_text_type" TEXT, "text_en" TEXT, "text_zhtw" TEXT, "text_zhcn" TEXT);
CREATE INDEX "tower_text_tower_id" ON "tower_text" ("tower_id");
CREATE INDEX "tower_text_tower_text_type" ON "tower_text" ("tower_text_type");
CREATE TABLE "tower_upgrade" ("tower_upgrade_id" INTEGER PRIMARY KEY AUTOINCREMENT, "growth_type" TEXT, "level" INTEGER, "attack" INTEGER, "speed" REAL, "range" REAL, "impact_radius" REAL, "critical_chance" REAL, "upgrade_currency_type" TEXT, "upgrade_currency_amount" INTEGER);
CREATE TABLE "ui_text" ("ui_text_id" INTEGER PRIMARY KEY AUTOINCREMENT, "ui_text_name" TEXT, "text_en" TEXT, "text_zhtw" TEXT, "text_zhcn" TEXT);
CREATE INDEX "ui_text_ui_text_name" ON "ui_text" ("ui_text_name");
CREATE TABLE "user_achievement" ("user_achievement_id" INTEGER PRIMARY KEY AUTOINCREMENT, "achievement_id" INTEGER, "amount" INTEGER);
CREATE TABLE "user_bonus" ("user_bonus_id" INTEGER PRIMARY KEY AUTOINCREMENT, "amount" REAL, "bonus_type" TEXT, "remain_wave" INTEGER);
CREATE TABLE "user_data" ("user_id" INTEGER PRIMARY KEY AUTOINCREMENT, "current_map_id" INTEGER, "user_coin" INTEGER, "user_gem" INTEGER, "user_orb" INTEGER, "current_wave" INTEGER, "action_type" TEXT, "next_bonusman_wave" INTEGER, "retry_count" INTEGER, "free_retry_remain_time" INTEGER, "inited" INTEGER, "launch_time" TEXT, "launch_version" TEXT, "game_time" REAL, "sign_out_time" TEXT);
CREATE TABLE "user_enemy" ("enemy_id" INTEGER PRIMARY KEY, "is_unlocked" INTEGER, "is_new" INTEGER);
CREATE TABLE "user_map" ("map_id" INTEGER PRIMARY KEY AUTOINCREMENT, "wave_record" INTEGER, "complete_count" INTEGER);
CREATE TABLE "user_obstacle" ("user_obstacle_id" INTEGER PRIMARY KEY AUTOINCREMENT, "slot" INTEGER, "health" INTEGER);
CREATE TABLE "user_player_skill" ("user_player_skill_id" INTEGER PRIMARY KEY AUTOINCREMENT, "player_skill_id" INTEGER, "level" INTEGER, "is_unlocked" INTEGER);
CREATE INDEX "user_player_skill_player_skill_id" ON "user_player_skill" ("player_skill_id");
CREATE TABLE "user_stats" ("user_stats_id" INTEGER PRIMARY KEY AUTOINCREMENT, "used_cheat" INTEGER, "enabled_game_speed" INTEGER, "retry_count" INTEGER, "orb_earn_count" INTEGER, "orb_use_count" INTEGER, "orb_gacha_count" INTEGER, "orb_gacha_rare_count" INTEGER, "gem_gacha_epic_count" INTEGER, "enemy_kill_count" INTEGER);
CREATE TABLE "user_store_product_bundle" ("user_store_product_bundle_id" INTEGER PRIMARY KEY AUTOINCREMENT, "store_product_id" INTEGER, "remain_time" INTEGER, "purchased" INTEGER);
CREATE TABLE "user_tower" ("tower_id" INTEGER PRIMARY KEY, "level" INTEGER, "gacha_level" INTEGER, "piece_count" INTEGER, "is_new" INTEGER);
CREATE TABLE "user_tower_slot" ("user_tower_slot_id" INTEGER PRIMARY KEY AUTOINCREMENT, "slot" INTEGER, "tower_id" INTEGER, "unlocked" INTEGER);
CREATE INDEX "user_tower_slot_slot" ON "user_tower_slot" ("slot");
CREATE TABLE "user_tutorial" ("user_tutorial_id" INTEGER PRIMARY KEY AUTOINCREMENT, "tutorial_name" TEXT, "require_tutorial_name" TEXT, "action_type" TEXT, "recorded" INTEGER);
CREATE TABLE "user_wave" ("user_wave_id" INTEGER PRIMARY KEY AUTOINCREMENT, "map_id" INTEGER, "wave" INTEGER, "complete_count" INTEGER, "hero_enemy_collect_count" INTEGER, "special_enemy_collect_count" INTEGER);
CREATE INDEX "user_wave_map_id" ON "user_wave" ("map_id");
CREATE INDEX "user_wave_wave" ON "user_wave" ("wave");
CREATE TABLE "wave_config" ("wave_config_id" INTEGER PRIMARY KEY AUTOINCREMENT, "map_id" INTEGER, "wave" INTEGER, "salesman_appear" INTEGER, "enemy_sequence" TEXT, "first_clear_earn_orb" INTEGER);
CREATE INDEX "wave_config_map_id" ON "wave_config" ("map_id");
CREATE INDEX "wave_config_wave" ON "wave_config" ("wave");

-- initial_orb equals GachaOrb so the Wave1 tutorial summon is affordable; the coins cover the
-- Wave2 tutorial upgrade to level 2 (20) together with wave 1's drops, but not level 3 (50).
INSERT INTO "initial_config" ("initial_coin", "initial_gem", "initial_orb") VALUES (20, 10, 10);

INSERT INTO "general_config" ("key", "value") VALUES
('GachaOrb', 10), ('GachaGem', 30), ('OrbGachaUniqueCount', 2), ('GemGachaUniqueCount', 1),
('DuplicateOrbCommon', 1), ('DuplicateOrbRare', 3), ('DuplicateOrbEpic', 5), ('DuplicateOrbLegendary', 10),
('DefenceUpperBound', 0.8), ('FreeRetryCooldown', 600), ('RetryBonusAmount', 0.5), ('RetryBonusWaveCount', 1);

-- Map ids run 1..N (user_map ids are assigned in insertion order). Odd ids are normal, even hard.
INSERT INTO "map" ("map_id", "unlock_map_id", "is_hard_mode", "boss_enemy_id", "image_name") VALUES
(1, 0, 0, 3, 'map_1'), (2, 1, 1, 3, 'map_2');

-- Sequence: comma-separated "<count>-<enemyId>" groups and "<seconds>-t" pauses (MapView.ParseEnemySequence).
-- Waves 1-2 pay GachaOrb on first clear so the Wave3 tutorial summon is affordable; the salesman
-- comes after wave 5 (outside the bonusman waves 6-9); wave 11 is the UpgradeSkill tutorial wave.
-- Wave2ExclamationBubble needs an enemy going down at Waypoint_9: the enemies of waves 2-4 live long
-- enough to reach that floor, and the lone tower of the tutorial still stops them before the exit.
INSERT INTO "wave_config" ("map_id", "wave", "salesman_appear", "enemy_sequence", "first_clear_earn_orb") VALUES
(1, 1, 0, '3-1', 10), (1, 2, 0, '2-t,4-1', 10), (1, 3, 0, '4-1,2-t,1-4', 5), (1, 4, 0, '3-1,2-t,1-2', 0),
(1, 5, 1, '4-1,2-t,2-2', 5), (1, 6, 0, '5-1,2-t,1-4', 0), (1, 7, 0, '4-1,2-t,2-2', 5), (1, 8, 0, '6-1,2-t,1-4', 0),
(1, 9, 0, '5-1,2-t,2-2', 5), (1, 10, 0, '1-3,4-1,2-t,2-2', 0), (1, 11, 0, '4-1,3-t,1-3', 20),
(2, 1, 0, '4-1,2-t,2-2', 10), (2, 2, 0, '3-1,2-t,1-4,1-3', 30);

INSERT INTO "enemy" ("enemy_id", "order", "enemy_type", "icon") VALUES
(1, 1, 'Small', 'enemy_1'), (2, 2, 'Middle', 'enemy_2'), (3, 3, 'Hero', 'enemy_3'), (4, 4, 'Special', 'enemy_4'), (5, 5, 'Static', 'enemy_5');

-- The skill acts only with speed > 0; tower debuffs need duration > 0.
INSERT INTO "enemy_skill" ("enemy_id", "icon", "enemy_skill_type", "standby_speed", "speed", "range", "amount", "impact_radius", "duration") VALUES
(2, 'enemy_skill_2', 'Summon', 0, 0.2, 0, 0, 0, 0),
(3, 'enemy_skill_3', 'FreezeTower', 0.1, 0.2, 20, 0, 0, 3);

-- One row per (map, wave, enemy) of each sequence; enemy_type equals enemy.enemy_type. Static 5 rows
-- carry summoner_id 2 in the waves where the Middle enemy summons. Hero 3 walks in and waits in
-- wave 10 (StandbyTransitionIn), attacks from HeroSpot in wave 11 (StandbyAttack), walks in map 2 (SpawnAttack).
INSERT INTO "enemy_wave" ("map_id", "wave", "enemy_type", "enemy_id", "summoner_id", "summon_weight", "health", "defence", "movement_speed", "attack", "speed", "range", "hero_action_type", "coin_drop_amount", "orb_drop_chance", "orb_drop_amount", "gem_drop_chance") VALUES
(1, 1, 'Small', 1, 0, 0, 20, 0, 100, 5, 0.5, 1.5, '', 5, 0.05, 1, 0.01),
(1, 2, 'Small', 1, 0, 0, 45, 0, 100, 5, 0.5, 1.5, '', 5, 0.05, 1, 0.01),
(1, 3, 'Small', 1, 0, 0, 50, 0, 100, 5, 0.5, 1.5, '', 5, 0.05, 1, 0.01),
(1, 3, 'Special', 4, 0, 0, 40, 0, 120, 0, 0, 0, '', 20, 1, 5, 0.5),
(1, 4, 'Small', 1, 0, 0, 55, 0, 100, 5, 0.5, 1.5, '', 5, 0.05, 1, 0.01),
(1, 4, 'Middle', 2, 0, 0, 80, 0.2, 70, 10, 0.5, 1.5, '', 15, 0.1, 2, 0.05),
(1, 4, 'Static', 5, 2, 1, 30, 0, 0, 0, 0, 0, '', 2, 0, 0, 0),
(1, 5, 'Small', 1, 0, 0, 40, 0, 100, 5, 0.5, 1.5, '', 5, 0.05, 1, 0.01),
(1, 5, 'Middle', 2, 0, 0, 100, 0.2, 70, 10, 0.5, 1.5, '', 15, 0.1, 2, 0.05),
(1, 5, 'Static', 5, 2, 1, 30, 0, 0, 0, 0, 0, '', 2, 0, 0, 0),
(1, 6, 'Small', 1, 0, 0, 30, 0, 100, 5, 0.5, 1.5, '', 5, 0.05, 1, 0.01),
(1, 6, 'Special', 4, 0, 0, 60, 0, 120, 0, 0, 0, '', 20, 1, 5, 0.5),
(1, 7, 'Small', 1, 0, 0, 35, 0, 100, 6, 0.5, 1.5, '', 6, 0.05, 1, 0.01),
(1, 7, 'Middle', 2, 0, 0, 90, 0.2, 70, 12, 0.5, 1.5, '', 15, 0.1, 2, 0.05),
(1, 7, 'Static', 5, 2, 1, 35, 0, 0, 0, 0, 0, '', 2, 0, 0, 0),
(1, 8, 'Small', 1, 0, 0, 35, 0, 100, 6, 0.5, 1.5, '', 6, 0.05, 1, 0.01),
(1, 8, 'Special', 4, 0, 0, 80, 0, 120, 0, 0, 0, '', 20, 1, 5, 0.5),
(1, 9, 'Small', 1, 0, 0, 50, 0, 100, 6, 0.5, 1.5, '', 6, 0.05, 1, 0.01),
(1, 9, 'Middle', 2, 0, 0, 100, 0.2, 70, 12, 0.5, 1.5, '', 15, 0.1, 2, 0.05),
(1, 9, 'Static', 5, 2, 1, 35, 0, 0, 0, 0, 0, '', 2, 0, 0, 0),
(1, 10, 'Small', 1, 0, 0, 65, 0, 100, 7, 0.5, 1.5, '', 7, 0.05, 1, 0.01),
(1, 10, 'Middle', 2, 0, 0, 150, 0.2, 70, 14, 0.5, 1.5, '', 15, 0.1, 2, 0.05),
(1, 10, 'Static', 5, 2, 1, 40, 0, 0, 0, 0, 0, '', 2, 0, 0, 0),
(1, 10, 'Hero', 3, 0, 0, 500, 0.3, 60, 20, 0.5, 2, 'StandbyTransitionIn', 100, 1, 10, 1),
(1, 11, 'Small', 1, 0, 0, 70, 0, 100, 7, 0.5, 1.5, '', 7, 0.05, 1, 0.01),
(1, 11, 'Hero', 3, 0, 0, 500, 0.3, 60, 20, 0.5, 2, 'StandbyAttack', 100, 1, 10, 1),
(2, 1, 'Small', 1, 0, 0, 80, 0.1, 110, 8, 0.5, 1.5, '', 8, 0.05, 1, 0.01),
(2, 1, 'Middle', 2, 0, 0, 200, 0.3, 80, 15, 0.5, 1.5, '', 20, 0.1, 2, 0.05),
(2, 1, 'Static', 5, 2, 1, 50, 0, 0, 0, 0, 0, '', 3, 0, 0, 0),
(2, 2, 'Small', 1, 0, 0, 90, 0.1, 110, 8, 0.5, 1.5, '', 8, 0.05, 1, 0.01),
(2, 2, 'Special', 4, 0, 0, 150, 0, 130, 0, 0, 0, '', 30, 1, 5, 0.5),
(2, 2, 'Hero', 3, 0, 0, 800, 0.4, 60, 25, 0.5, 2, 'SpawnAttack', 150, 1, 15, 1);

-- Every tower needs a tower_skill row (read without a null check). Towers 5 (Stun) and 6 (DefenceBreak)
-- are Rare skill-only towers, summoned like the others once the scripted sequence is done.
INSERT INTO "tower" ("tower_id", "tower_type", "gacha_level_bonus_type", "growth_type", "rarity", "gacha_weight") VALUES
(1, 'Normal', 'Attack', 'Normal', 'Common', 10), (2, 'Buff', 'SkillDuration', 'Buff', 'Rare', 5),
(3, 'Normal', 'Skill', 'Normal', 'Epic', 2), (4, 'Special', 'Speed', 'Normal', 'Legendary', 1),
(5, 'Special', 'SkillDuration', 'Normal', 'Rare', 1), (6, 'Special', 'SkillDuration', 'Normal', 'Rare', 1);

INSERT INTO "tower_skill" ("tower_id", "tower_skill_type", "aoe_type", "range", "speed", "impact_radius", "attack_multiplier", "amount", "duration", "icon") VALUES
(1, 'Slow', 'None', 3, 0.2, 0, 1, 0.3, 2, 'tower_skill_1'),
(2, 'AdjacentAttackBuff', 'None', 2.5, 0.1, 0, 0.1, 0, 5, 'tower_skill_2'),
(3, 'AOEFreeze', 'Circle', 3.5, 0.15, 1, 0.5, 0, 2, 'tower_skill_3'),
(4, 'HealthPercentage', 'None', 4, 0.25, 0, 0.01, 0, 0, 'tower_skill_4'),
(5, 'Stun', 'None', 8, 0.3, 0, 0.5, 0, 1.5, 'tower_skill_5'),
(6, 'DefenceBreak', 'None', 8, 0.3, 0, 0.5, 0.3, 3, 'tower_skill_6');

-- Level 3 costs more than a player holds at the Wave2UpgradeButton tutorial step, which reads the
-- next level after upgrading and needs it to exist and be unaffordable.
INSERT INTO "tower_upgrade" ("growth_type", "level", "attack", "speed", "range", "impact_radius", "critical_chance", "upgrade_currency_type", "upgrade_currency_amount") VALUES
('Normal', 1, 10, 1, 4, 0, 0.05, 'Coin', 0), ('Normal', 2, 18, 1.2, 4.2, 0, 0.08, 'Coin', 20), ('Normal', 3, 22, 1.4, 4.4, 0, 0.1, 'Coin', 50),
('Buff', 1, 1, 0, 0, 0, 0, 'Coin', 0), ('Buff', 2, 2, 0, 0, 0, 0, 'Coin', 30), ('Buff', 3, 3, 0, 0, 0, 0, 'Coin', 80);

-- Level 1 needs one piece (owning the tower); level 2 is the top, after which pieces pay gems.
INSERT INTO "tower_gacha_level" ("rarity", "level", "piece_count", "normal_multiplier", "buff_multiplier", "special_multiplier") VALUES
('Common', 1, 1, 1, 1, 1), ('Common', 2, 2, 1.2, 1.2, 1.2), ('Rare', 1, 1, 1, 1, 1), ('Rare', 2, 2, 1.2, 1.2, 1.2),
('Epic', 1, 1, 1, 1, 1), ('Epic', 2, 2, 1.2, 1.2, 1.2), ('Legendary', 1, 1, 1, 1, 1), ('Legendary', 2, 2, 1.2, 1.2, 1.2);

-- The first two paid common orb summons (the Wave1 and Wave3 tutorials) give two different towers.
INSERT INTO "tower_gacha_sequence" ("sequence", "tower_id") VALUES (1, 1), (2, 2);

-- Rows in slot order 1..8; unlock_order 0 starts unlocked (slots 2 and 5 are the tutorial slots).
INSERT INTO "tower_slot" ("slot", "unlock_order") VALUES (1, 0), (2, 0), (3, 0), (4, 1), (5, 0), (6, 0), (7, 0), (8, 2);

INSERT INTO "obstacle" ("slot", "health") VALUES (2, 100), (3, 100), (7, 100);

-- Skill 2 (Wave2 tutorial) costs 0 at level 1, so it starts owned. Skills 5, 7 and 13 are read
-- without a null check by UserService.AppUpdateHandle; they are disabled (hidden).
INSERT INTO "player_skill" ("player_skill_id", "order", "icon", "player_skill_type", "unlock_wave", "disabled") VALUES
(2, 1, 'skill_2', 'Active', 2, 0), (3, 2, 'skill_3', 'Active', 5, 0), (4, 3, 'skill_4', 'Passive', 0, 0),
(15, 4, 'skill_15', 'Passive', 0, 0), (5, 5, 'skill_5', 'Passive', 0, 1), (7, 6, 'skill_7', 'Passive', 0, 1),
(13, 7, 'skill_13', 'Passive', 0, 1);

INSERT INTO "player_skill_upgrade" ("player_skill_id", "level", "upgrade_currency_type", "upgrade_currency_amount", "amount", "radius", "duration", "cooldown_time") VALUES
(2, 1, 'Coin', 0, 50, 1.5, 0, 20), (2, 2, 'Coin', 100, 80, 1.6, 0, 18), (2, 3, 'Gem', 10, 120, 1.8, 0, 15),
(3, 1, 'Coin', 150, 20, 1.5, 3, 30), (3, 2, 'Gem', 10, 30, 1.6, 4, 25),
(4, 1, 'Coin', 200, 0.1, 0, 0, 0), (4, 2, 'Coin', 500, 0.2, 0, 0, 0),
(15, 1, 'Gem', 20, 2, 0, 0, 0),
(5, 1, 'Coin', 100, 1, 0, 0, 0), (7, 1, 'Gem', 5, 1, 0, 0, 0), (13, 1, 'Coin', 100, 1, 0, 0, 0);

INSERT INTO "store_product" ("store_product_id", "order", "name", "product_type", "duration", "amount", "factor", "flag_type", "description", "sku", "purchase_type", "purchase_cost", "icon", "bundle_duration", "bundle_value", "bundle_discount") VALUES
(101, 1, 'Gem S', 'Gem', 0, 50, 0, 'Popular', '', 'gem_50', 'IAP', 0.99, 'store_gem_1', 0, '', ''),
(102, 2, 'Gem L', 'Gem', 0, 300, 0, 'BestValue', '', 'gem_300', 'IAP', 4.99, 'store_gem_2', 0, '', ''),
(103, 3, 'Coin IAP', 'Coin', 0, 1000, 0, '', '', 'coin_1000', 'IAP', 0.99, 'store_coin_1', 0, '', ''),
(104, 4, 'Orb IAP', 'Orb', 0, 30, 0, '', '', 'orb_30', 'IAP', 0.99, 'store_orb_1', 0, '', ''),
(105, 5, 'Coin for Gem', 'Coin', 0, 500, 0, '', '', '', 'Gem', 10, 'store_coin_2', 0, '', ''),
(106, 6, 'Orb for Coin', 'Orb', 0, 10, 0, '', '', '', 'Coin', 300, 'store_orb_2', 0, '', ''),
(107, 7, 'Gem for Orb', 'Gem', 0, 5, 0, '', '', '', 'Orb', 20, 'store_gem_3', 0, '', ''),
(108, 8, 'Game Speed', 'GameSpeed', 0, 2, 0, '', '', 'game_speed', 'IAP', 1.99, 'store_game_speed', 0, '', ''),
(109, 9, 'Starter Pack', 'Bundle', 0, 0, 0, '', '', 'starter_pack', 'IAP', 2.99, 'icon_starter_pack_109', 86400, '9.99', '70');

-- The bundle tower (4) leaves the summon pool while the bundle is live; tower 3 keeps the epic pool non-empty.
INSERT INTO "store_product_bundle" ("store_product_id", "coin_amount", "gem_amount", "tower_id") VALUES (109, 1000, 100, 4);

INSERT INTO "salesman_offer" ("salesman_offer_id", "offer_type", "coin_converesion_rate", "min_coin_cost", "max_coin_cost", "weight") VALUES
(1, 'Gem', 100, 50, 1000, 1), (2, 'Orb', 50, 50, 1000, 1);

-- The bonusman leaves out its previous offer, so at least two rows. Buff amounts are whole multiples (x2).
INSERT INTO "bonus" ("bonus_id", "bonus_type", "base_amount", "factor", "wave_count", "duration", "weight") VALUES
(1, 'Coin', 100, 0.1, 0, 0, 1), (2, 'Orb', 10, 0, 0, 0, 1), (3, 'Gem', 5, 0, 0, 0, 1),
(4, 'DamageBuff', 1, 0, 3, 0, 1), (5, 'EarnCoinBuff', 1, 0, 3, 0, 1);

-- All rows cost gems: with the no-ad service a 0-cost row would be kept and make the gem retry free.
INSERT INTO "retry_config" ("retry_count", "gem_cost") VALUES (0, 5), (1, 10), (2, 20);

INSERT INTO "achievement" ("achievement_id", "achievement_type", "amount", "reward_currency_type", "reward_currency_amount", "icon") VALUES
(1, 'CompleteWave', 5, 'Gem', 5, 'achievement_1'), (2, 'KillEnemy', 50, 'Coin', 100, 'achievement_2'),
(3, 'SummonCount', 3, 'Orb', 10, 'achievement_3'), (4, 'WatchVideo', 3, 'Gem', 5, 'achievement_4');

INSERT INTO "schedule_notification" ("text_en", "text_zhtw", "text_zhcn") VALUES
('Your treasure needs you!', '寶藏需要你！', '宝藏需要你！'),
('The enemies are back. Defend!', '敵人又來了，快防守！', '敌人又来了，快防守！');

-- {0}/{1} are string.Format placeholders of the calling code.
INSERT INTO "ui_text" ("ui_text_name", "text_en", "text_zhtw", "text_zhcn") VALUES
('BestValueText', 'Best Value!', '超值！', '超值！'),
('BundlePurchaseSuccessText', 'Purchase complete!', '購買成功！', '购买成功！'),
('CoinBonusText', 'Coins x{0}', '金幣 x{0}', '金币 x{0}'),
('CoinsText', 'Coins', '金幣', '金币'),
('DamageBonusText', 'Damage +{0}%', '傷害 +{0}%', '伤害 +{0}%'),
('ENText', 'English', '英文', '英文'),
('EarnCurrencyPanelText6', 'Coins', '金幣', '金币'),
('EarnCurrencyPanelText7', 'Gems', '寶石', '宝石'),
('EarnCurrencyPanelText8', 'Orbs', '寶珠', '宝珠'),
('EarnTowerOverlayText4', 'Attack +{0}%', '攻擊 +{0}%', '攻击 +{0}%'),
('EarnTowerOverlayText5', 'Max! Attack +{0}%', '滿級！攻擊 +{0}%', '满级！攻击 +{0}%'),
('EarnTowerOverlayText6', 'Skill +{0}%', '技能 +{0}%', '技能 +{0}%'),
('EarnTowerOverlayText7', 'Max! Skill +{0}%', '滿級！技能 +{0}%', '满级！技能 +{0}%'),
('EarnTowerOverlayText8', 'Speed +{0}%', '速度 +{0}%', '速度 +{0}%'),
('EarnTowerOverlayText9', 'Max! Speed +{0}%', '滿級！速度 +{0}%', '满级！速度 +{0}%'),
('FinishMapPanelText3', 'You defeated {0}!', '你打敗了{0}！', '你打败了{0}！'),
('GachaMaxText', 'MAX', '滿級', '满级'),
('GameCenterLoginFailText', 'Sign-in failed.', '登入失敗。', '登录失败。'),
('GemsText', 'Gems', '寶石', '宝石'),
('HardMapClearText', 'Cleared', '已通關', '已通关'),
('LevelMaxText', 'MAX', '滿級', '满级'),
('LevelText', 'Lv.', 'Lv.', 'Lv.'),
('LoseWavePanelText3', 'Retry with +{0}% damage', '重試傷害 +{0}%', '重试伤害 +{0}%'),
('MusicText', 'Music', '音樂', '音乐'),
('NewRecordText', 'New record!', '新紀錄！', '新纪录！'),
('NormalMapClearText', 'Cleared', '已通關', '已通关'),
('NotEnoughText', 'Not enough {0}', '{0}不足', '{0}不足'),
('OffText', 'Off', '關', '关'),
('OnText', 'On', '開', '开'),
('OrbsText', 'Orbs', '寶珠', '宝珠'),
('PlayerSkillRefundCurrencyText', 'Skills reset. Refund: {0} coins, {1} gems.', '技能已重置，退還 {0} 金幣、{1} 寶石。', '技能已重置，退还 {0} 金币、{1} 宝石。'),
('PopularText', 'Popular!', '熱門！', '热门！'),
('PurchaseFailText', 'Purchase failed.', '購買失敗。', '购买失败。'),
('RemoveText', 'Remove', '移除', '移除'),
('RestoreFailText', 'Restore failed.', '恢復失敗。', '恢复失败。'),
('RestoreSuccessText', 'Purchases restored.', '已恢復購買。', '已恢复购买。'),
('SkillTitleText', 'Skill: {0}', '技能：{0}', '技能：{0}'),
('SoundText', 'Sound', '音效', '音效'),
('StoreProductBundlePanelText1', 'Ends in {0}', '剩餘 {0}', '剩余 {0}'),
('StoreProductBundlePanelText2', '{0}% OFF', '{0}% 折扣', '{0}% 折扣'),
('USDText', '${0}', '${0}', '${0}'),
('UnlockAtWaveText', 'Unlocks at wave {0}', '第 {0} 波解鎖', '第 {0} 波解锁'),
('UnlockText', 'Unlock', '解鎖', '解锁'),
('UnlockedText', 'Unlocked {0}/{1}', '已解鎖 {0}/{1}', '已解锁 {0}/{1}'),
('UpgradeText', 'Upgrade', '升級', '升级'),
('WaveText', 'Wave {0}', '第 {0} 波', '第 {0} 波'),
('WhatsNewPanelLogText', 'Bug fixes.', '修正錯誤。', '修正错误。'),
('WhatsNewPanelVersionText', 'Version {0}', '版本 {0}', '版本 {0}'),
('ZHCNText', 'Simplified Chinese', '簡體中文', '简体中文'),
('ZHTWText', 'Traditional Chinese', '繁體中文', '繁体中文'),
('SmallEnemyText', 'Small', '小型', '小型'),
('MiddleEnemyText', 'Middle', '中型', '中型'),
('HeroEnemyText', 'Hero', '英雄', '英雄'),
('SpecialEnemyText', 'Special', '特殊', '特殊'),
('CommonText', 'Common', '普通', '普通'),
('RareText', 'Rare', '稀有', '稀有'),
('EpicText', 'Epic', '史詩', '史诗'),
('LegendaryText', 'Legendary', '傳說', '传说');

INSERT INTO "enemy_text" ("enemy_id", "enemy_text_type", "text_en", "text_zhtw", "text_zhcn") VALUES
(1, 'Name', 'Goblin', '哥布林', '哥布林'),
(1, 'Description', 'A quick thief that hits stones.', '敏捷的小偷，會敲打石頭。', '敏捷的小偷，会敲打石头。'),
(1, 'HealthText', 'Low', '低', '低'), (1, 'DefenceText', 'None', '無', '无'), (1, 'MovementSpeedText', 'Fast', '快', '快'),
(2, 'Name', 'Shaman', '薩滿', '萨满'),
(2, 'Description', 'Calls totems to the field.', '會召喚圖騰。', '会召唤图腾。'),
(2, 'HealthText', 'Medium', '中', '中'), (2, 'DefenceText', 'Low', '低', '低'), (2, 'MovementSpeedText', 'Medium', '中', '中'),
(2, 'EnemySkillName', 'Totem Call', '召喚圖騰', '召唤图腾'),
(2, 'EnemySkillDescription', 'Summons a totem.', '召喚一個圖騰。', '召唤一个图腾。'),
(3, 'Name', 'Frost King', '冰霜之王', '冰霜之王'),
(3, 'Description', 'The boss of the first map.', '第一張地圖的首領。', '第一张地图的首领。'),
(3, 'HealthText', 'High', '高', '高'), (3, 'DefenceText', 'Medium', '中', '中'), (3, 'MovementSpeedText', 'Slow', '慢', '慢'),
(3, 'EnemySkillName', 'Frost Bolt', '冰霜箭', '冰霜箭'),
(3, 'EnemySkillDescription', 'Freezes a tower for a while.', '冰凍一座塔一段時間。', '冰冻一座塔一段时间。'),
(4, 'Name', 'Courier', '信使', '信使'),
(4, 'Description', 'Runs past with loot. Catch him!', '帶著寶物跑過，抓住他！', '带着宝物跑过，抓住他！'),
(4, 'HealthText', 'Low', '低', '低'), (4, 'DefenceText', 'None', '無', '无'), (4, 'MovementSpeedText', 'Very fast', '很快', '很快'),
(5, 'Name', 'Totem', '圖騰', '图腾');

INSERT INTO "tower_text" ("tower_id", "tower_text_type", "text_en", "text_zhtw", "text_zhcn") VALUES
(1, 'Name', 'Archer', '弓箭手', '弓箭手'),
(1, 'TowerAttackDescription', 'Deals [ATTACK] damage every [TIME]s.', '每 [TIME]秒 造成 [ATTACK] 傷害。', '每 [TIME]秒 造成 [ATTACK] 伤害。'),
(1, 'TowerSkillName', 'Frost Arrow', '冰箭', '冰箭'),
(1, 'TowerSkillDescription', 'Slows by [AMOUNT]% for [DURATION]s, every [TIME]s.', '每 [TIME]秒 緩速 [AMOUNT]%，持續 [DURATION]秒。', '每 [TIME]秒 缓速 [AMOUNT]%，持续 [DURATION]秒。'),
(2, 'Name', 'Drummer', '鼓手', '鼓手'),
(2, 'TowerAttackDescription', 'Does not attack.', '不會攻擊。', '不会攻击。'),
(2, 'TowerSkillName', 'War Drum', '戰鼓', '战鼓'),
(2, 'TowerSkillDescription', 'Nearby towers get +[SKILL_PERCENTAGE]% attack for [DURATION]s, every [TIME]s.', '每 [TIME]秒 附近的塔攻擊 +[SKILL_PERCENTAGE]%，持續 [DURATION]秒。', '每 [TIME]秒 附近的塔攻击 +[SKILL_PERCENTAGE]%，持续 [DURATION]秒。'),
(3, 'Name', 'Ice Mage', '冰法師', '冰法师'),
(3, 'TowerAttackDescription', 'Deals [ATTACK] damage every [TIME]s.', '每 [TIME]秒 造成 [ATTACK] 傷害。', '每 [TIME]秒 造成 [ATTACK] 伤害。'),
(3, 'TowerSkillName', 'Blizzard', '暴風雪', '暴风雪'),
(3, 'TowerSkillDescription', 'Freezes an area for [DURATION]s with [ATTACK_MULTIPLIER]% damage, every [TIME]s.', '每 [TIME]秒 冰凍一區 [DURATION]秒，造成 [ATTACK_MULTIPLIER]% 傷害。', '每 [TIME]秒 冰冻一区 [DURATION]秒，造成 [ATTACK_MULTIPLIER]% 伤害。'),
(4, 'Name', 'Reaper', '死神', '死神'),
(4, 'TowerAttackDescription', 'Attacks with its skill only.', '只用技能攻擊。', '只用技能攻击。'),
(4, 'TowerSkillName', 'Reap', '收割', '收割'),
(4, 'TowerSkillDescription', 'Takes [SKILL_PERCENTAGE]% of current health, every [TIME]s.', '每 [TIME]秒 奪走目前生命的 [SKILL_PERCENTAGE]%。', '每 [TIME]秒 夺走目前生命的 [SKILL_PERCENTAGE]%。'),
(5, 'Name', 'Hammer', '重錘', '重锤'),
(5, 'TowerAttackDescription', 'Attacks with its skill only.', '只用技能攻擊。', '只用技能攻击。'),
(5, 'TowerSkillName', 'Quake', '震地', '震地'),
(5, 'TowerSkillDescription', 'Stuns for [DURATION]s, every [TIME]s.', '每 [TIME]秒 暈眩 [DURATION]秒。', '每 [TIME]秒 晕眩 [DURATION]秒。'),
(6, 'Name', 'Acid', '酸液', '酸液'),
(6, 'TowerAttackDescription', 'Attacks with its skill only.', '只用技能攻擊。', '只用技能攻击。'),
(6, 'TowerSkillName', 'Corrode', '腐蝕', '腐蚀'),
(6, 'TowerSkillDescription', 'Lowers defence by [AMOUNT]% for [DURATION]s, every [TIME]s.', '每 [TIME]秒 降低防禦 [AMOUNT]%，持續 [DURATION]秒。', '每 [TIME]秒 降低防御 [AMOUNT]%，持续 [DURATION]秒。');

-- Player skill descriptions use [AMOUNT], [AMOUNT_PERCENTAGE], [DURATION], [COOLDOWN].
INSERT INTO "other_text" ("other_text_type", "reference_id", "text_en", "text_zhtw", "text_zhcn") VALUES
('AchievementName', 1, 'Defender', '守護者', '守护者'),
('AchievementDescription', 1, 'Complete 5 waves.', '完成 5 波。', '完成 5 波。'),
('AchievementName', 2, 'Hunter', '獵人', '猎人'),
('AchievementDescription', 2, 'Defeat 50 enemies.', '擊敗 50 個敵人。', '击败 50 个敌人。'),
('AchievementName', 3, 'Summoner', '召喚師', '召唤师'),
('AchievementDescription', 3, 'Summon 3 times.', '召喚 3 次。', '召唤 3 次。'),
('AchievementName', 4, 'Viewer', '觀眾', '观众'),
('AchievementDescription', 4, 'Watch 3 videos.', '觀看 3 部影片。', '观看 3 部影片。'),
('BonusDescription', 1, 'A bag of coins.', '一袋金幣。', '一袋金币。'),
('BonusDialog', 1, 'Watch a video for coins?', '看影片拿金幣？', '看视频拿金币？'),
('BonusDescription', 2, 'A handful of orbs.', '一把寶珠。', '一把宝珠。'),
('BonusDialog', 2, 'Watch a video for orbs?', '看影片拿寶珠？', '看视频拿宝珠？'),
('BonusDescription', 3, 'Some shiny gems.', '一些寶石。', '一些宝石。'),
('BonusDialog', 3, 'Watch a video for gems?', '看影片拿寶石？', '看视频拿宝石？'),
('BonusDescription', 4, 'Double damage for 3 waves.', '3 波內傷害加倍。', '3 波内伤害加倍。'),
('BonusDialog', 4, 'Watch a video for power?', '看影片變強？', '看视频变强？'),
('BonusDescription', 5, 'Double coins for 3 waves.', '3 波內金幣加倍。', '3 波内金币加倍。'),
('BonusDialog', 5, 'Watch a video for riches?', '看影片發財？', '看视频发财？'),
('PlayerSkillName', 2, 'Fireball', '火球', '火球'),
('PlayerSkillDescription', 2, 'Deals [AMOUNT] damage in an area. Cooldown [COOLDOWN]s.', '範圍傷害 [AMOUNT]。冷卻 [COOLDOWN]秒。', '范围伤害 [AMOUNT]。冷却 [COOLDOWN]秒。'),
('PlayerSkillName', 3, 'Frost', '冰凍', '冰冻'),
('PlayerSkillDescription', 3, 'Freezes enemies for [DURATION]s and deals [AMOUNT] damage. Cooldown [COOLDOWN]s.', '冰凍敵人 [DURATION]秒並造成 [AMOUNT] 傷害。冷卻 [COOLDOWN]秒。', '冰冻敌人 [DURATION]秒并造成 [AMOUNT] 伤害。冷却 [COOLDOWN]秒。'),
('PlayerSkillName', 4, 'Sharpen', '磨利', '磨利'),
('PlayerSkillDescription', 4, 'Towers get +[AMOUNT_PERCENTAGE]% attack.', '塔攻擊 +[AMOUNT_PERCENTAGE]%。', '塔攻击 +[AMOUNT_PERCENTAGE]%。'),
('PlayerSkillName', 15, 'Greed', '貪婪', '贪婪'),
('PlayerSkillDescription', 15, 'Enemies drop x[AMOUNT] coins.', '敵人掉落 x[AMOUNT] 金幣。', '敌人掉落 x[AMOUNT] 金币。'),
('PlayerSkillName', 5, 'Slide', '滑步', '滑步'),
('PlayerSkillDescription', 5, 'Retired skill.', '已停用。', '已停用。'),
('PlayerSkillName', 7, 'Dash', '衝刺', '冲刺'),
('PlayerSkillDescription', 7, 'Retired skill.', '已停用。', '已停用。'),
('PlayerSkillName', 13, 'Hide', '隱藏', '隐藏'),
('PlayerSkillDescription', 13, 'Retired skill.', '已停用。', '已停用。'),
('SalesmanOfferDescription', 1, 'Trade coins for gems.', '用金幣換寶石。', '用金币换宝石。'),
('SalesmanOfferDialog', 1, 'Fine gems, cheap!', '便宜的好寶石！', '便宜的好宝石！'),
('SalesmanOfferDescription', 2, 'Trade coins for orbs.', '用金幣換寶珠。', '用金币换宝珠。'),
('SalesmanOfferDialog', 2, 'Orbs for sale!', '寶珠特賣！', '宝珠特卖！'),
('StoreProductName', 101, 'Pouch of Gems', '一袋寶石', '一袋宝石'),
('StoreProductName', 102, 'Chest of Gems', '一箱寶石', '一箱宝石'),
('StoreProductName', 103, 'Bag of Coins', '一袋金幣', '一袋金币'),
('StoreProductName', 104, 'Box of Orbs', '一盒寶珠', '一盒宝珠'),
('StoreProductName', 105, 'Coins', '金幣', '金币'),
('StoreProductName', 106, 'Orbs', '寶珠', '宝珠'),
('StoreProductName', 107, 'Gems', '寶石', '宝石'),
('StoreProductName', 108, 'Game Speed x2', '遊戲速度 x2', '游戏速度 x2'),
('StoreProductDescription', 108, 'Unlock double game speed.', '解鎖兩倍遊戲速度。', '解锁两倍游戏速度。'),
('StoreProductName', 109, 'Starter Pack', '新手禮包', '新手礼包');
