-- The example site's database: articles for the lists, region for LinkAge and MultipleSelectLinkAge.
create table articles (
    title nvarchar(100) not null,
    typeid int not null,
    adddate datetime null,
    price decimal(10, 2) null,
    iordinal int not null default 0
);
insert into articles (title, typeid, adddate, price, iordinal) values
    ('开放日通知', 2, '2026-01-02 09:00:00', 0, 1),
    ('新品发布', 1, '2026-01-05 10:30:00', 199.5, 2),
    ('数据库索引入门', 3, '2026-01-08 14:00:00', 39.9, 3),
    ('春节放假安排', 2, '2026-01-20 08:00:00', 0, 4),
    ('年度报告', 1, '2026-02-01 16:45:00', 12, 5),
    ('缓存的用法', 3, '2026-02-10 11:15:00', 25, 6),
    ('门店搬迁', 1, '2026-02-18 09:20:00', 0, 7),
    ('分页查询', 3, '2026-03-01 13:00:00', 18.8, 8);

create table region (
    sname nvarchar(50) not null,
    snumber nvarchar(20) not null,
    spinyin nvarchar(50) null,
    sallpinyin nvarchar(100) null,
    shid int not null default 0
);
insert into region (sname, snumber, spinyin, sallpinyin, shid) values
    ('广东', '01', 'gd', 'guangdong', 0),
    ('广州', '0101', 'gz', 'guangzhou', 0),
    ('天河区', '010101', 'th', 'tianhe', 0),
    ('越秀区', '010102', 'yx', 'yuexiu', 0),
    ('深圳', '0102', 'sz', 'shenzhen', 0),
    ('南山区', '010201', 'ns', 'nanshan', 0),
    ('浙江', '02', 'zj', 'zhejiang', 0),
    ('杭州', '0201', 'hz', 'hangzhou', 0),
    ('西湖区', '020101', 'xh', 'xihu', 0),
    ('宁波', '0202', 'nb', 'ningbo', 0),
    ('江苏', '03', 'js', 'jiangsu', 0),
    ('旧县', '0103', 'jx', 'jiuxian', 1);
