-- Stand-in for the host application's database (organisation 1), in PostgreSQL: the tables and
-- views the plug-in reads and writes, with sample data for fiscal years 2023 and 2024.
-- Mixed-case names are quoted: the plug-in's [name] reaches PostgreSQL as "name".

create table mm50_d001_健診データ (健診_健診データ番号 int primary key, 年度 int not null, 受診者番号 int not null);
create table mm50_d001_判定結果 (判定結果_健診データ番号 int primary key, 階層化_結果コード int, 昨年度_保健指導_実施時点コード int);

-- Each checkup with the same person's checkup of the year before.
create view mm50_d001_前年度_v as
select t.健診_健診データ番号 as 今年度_健診データ番号, p.健診_健診データ番号 as 昨年度_健診データ番号
from mm50_d001_健診データ t join mm50_d001_健診データ p on p.受診者番号 = t.受診者番号 and p.年度 = t.年度 - 1;

create table mm50_d001_保健指導連携データ (
    保健指導_健診データ番号 int primary key, 保健指導_支援レベル int, 保健指導_指導区分 int, 保健指導_行動変容ステージ int,
    保健指導_コース名 varchar(100), 保健指導_実施時点コード int, 保健指導_対象者 int,
    保健指導_初回_実施日 date, 保健指導_初回_実施者 int, 保健指導_初回_実施者氏名 varchar(100),
    保健指導_初回_腹囲 numeric(4,1), 保健指導_初回_体重 numeric(4,1), 保健指導_初回_収縮期血圧 int, 保健指導_初回_拡張期血圧 int,
    保健指導_目標_腹囲 numeric(4,1), 保健指導_目標_体重 numeric(4,1), 保健指導_目標_収縮期血圧 int, 保健指導_目標_拡張期血圧 int,
    保健指導_評価_実施日 date, 保健指導_評価_実施者 int, 保健指導_評価_実施者氏名 varchar(100),
    保健指導_評価_腹囲 numeric(4,1), 保健指導_評価_体重 numeric(4,1), 保健指導_評価_収縮期血圧 int, 保健指導_評価_拡張期血圧 int,
    保健指導_評価_生活改善_食事 int, 保健指導_評価_生活改善_運動 int, 保健指導_評価_生活改善_喫煙 int, 保健指導_評価_確認回数 int,
    保健指導_中断日 date, 保健指導_中断事由 varchar(200), 保健指導_初回_行動目標 varchar(200), 保健指導_初回_行動計画 varchar(200),
    保健指導_初回_コメント varchar(200), 保健指導_評価_コメント varchar(200));

create table "mm40_optHg_コース見出し" (id int primary key, コース名 varchar(100));
create table "mm40_optHg_実施者" (id int primary key, 種別 int, 氏名 varchar(100));

create table mm50_d001_保健指導 (
    "ID" int primary key, "健診ID" int not null, "指導コースID" int, 保健指導区分コード int, 進捗状況 int,
    初回面接 date, 初回実施者 int, 最終評価 date, 最終実施者 int,
    最終腹囲 numeric(4,1), 最終体重 numeric(4,1), 最終収縮期血圧 int, 最終拡張期血圧 int);
-- 種別: 1 first interview, 4 or 5 final evaluation.
create table mm50_d001_保健指導明細 (
    "ID" int primary key, "保健指導ID" int not null, 種別 int, 実施日 date,
    腹囲 numeric(4,1), 体重 numeric(4,1), 収縮期血圧 int, 拡張期血圧 int,
    生活改善_食事 int, 生活改善_運動 int, 生活改善_喫煙 int, 確認回数 int, コメント varchar(200));
create table mm50_d001_保健指導目標 (
    "ID" int primary key, "保健指導明細ID" int not null, 行動変容ステージ int,
    腹囲 numeric(4,1), 体重 numeric(4,1), 収縮期血圧 int, 拡張期血圧 int, 行動目標 varchar(200), 行動計画 varchar(200));
create table mm50_d001_保健指導途中終了 ("保健指導ID" int primary key, 中断日 date, 中断事由 varchar(200));

-- The guidance records with their checkup's fiscal year and stratification result.
create view mm50_d001_保健指導一覧_v as
select h."ID" as "SYS_ID", h."健診ID", k.年度 as 健診年度, j.階層化_結果コード, h.保健指導区分コード, h.進捗状況,
    h.初回面接, h.初回実施者, h.最終評価, h.最終実施者, h.最終腹囲, h.最終体重, h.最終収縮期血圧, h.最終拡張期血圧
from mm50_d001_保健指導 h
join mm50_d001_健診データ k on k.健診_健診データ番号 = h."健診ID"
left join mm50_d001_判定結果 j on j.判定結果_健診データ番号 = h."健診ID";

insert into mm50_d001_健診データ values
    (101, 2023, 1), (102, 2023, 2), (103, 2023, 3), (104, 2023, 4),
    (201, 2024, 1), (202, 2024, 2), (203, 2024, 3), (205, 2024, 5);
insert into mm50_d001_判定結果 values
    (101, 1, null), (102, 2, null), (103, 1, null), (104, 2, null),
    (201, 1, null), (202, 2, null), (203, 1, null), (205, 2, null);
insert into "mm40_optHg_コース見出し" values (1, '動機付け支援コース'), (2, '積極的支援コース');
insert into "mm40_optHg_実施者" values (1, 1, '山田 花子'), (2, 2, '佐藤 太郎');

-- 1: evaluated, 2: dropped out, 3: no first interview, 4 and 5: started, 6: unknown progress.
insert into mm50_d001_保健指導 values
    (1, 101, 1, 1, 4, '2023-07-01', 1, '2024-01-10', 2, 84.0, 68.5, 128, 82),
    (2, 102, 2, 2, 9, '2023-07-05', 1, null, null, null, null, null, null),
    (3, 103, 1, 1, 1, null, null, null, null, null, null, null, null),
    (4, 104, 2, 2, 3, '2023-08-01', 2, null, null, null, null, null, null),
    (5, 201, 1, 1, 2, '2024-07-01', 1, null, null, null, null, null, null),
    (6, 202, 2, 2, 0, null, null, null, null, null, null, null, null);
insert into mm50_d001_保健指導明細 values
    (10, 1, 1, '2023-07-01', 90.0, 72.0, 140, 90, null, null, null, null, '初回面接'),
    (11, 1, 4, '2024-01-10', 84.0, 68.5, 128, 82, 1, 1, 0, 3, '最終評価'),
    (12, 2, 1, '2023-07-05', 95.0, 80.0, 150, 95, null, null, null, null, '初回'),
    (13, 4, 1, '2023-08-01', 88.0, 70.0, 135, 88, null, null, null, null, null),
    (14, 5, 1, '2024-07-01', 92.0, 75.0, 145, 92, null, null, null, null, null);
insert into mm50_d001_保健指導目標 values (20, 10, 3, 86.0, 69.0, 130, 85, '毎日歩く', '一日八千歩');
insert into mm50_d001_保健指導途中終了 values (2, '2023-10-01', '転居');
