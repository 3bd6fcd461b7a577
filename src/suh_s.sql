-- The items of the performance assessments, one table a subject. sno: the term, then two
-- characters that name the item's folder, then the rest; prim: the item's number; ahak: the term;
-- asigim and asigiw: the month and the week; sungchi: the achievement standard, if any.
CREATE TABLE [과학] (sno TEXT NOT NULL, sdan TEXT, acha TEXT, ayung TEXT, anae TEXT, ayu TEXT, asigim INTEGER, prim INTEGER, gori TEXT, asigiw INTEGER, dan TEXT, junbimul TEXT, uii TEXT, dan1 TEXT, dan2 TEXT, dan3 TEXT, dan4 TEXT, dan5 TEXT, sungchi TEXT, ahak TEXT);
CREATE TABLE [국어] (sno TEXT NOT NULL, sdan TEXT, acha TEXT, ayung TEXT, anae TEXT, ayu TEXT, asigim INTEGER, prim INTEGER, gori TEXT, asigiw INTEGER, dan TEXT, junbimul TEXT, uii TEXT, dan1 TEXT, dan2 TEXT, dan3 TEXT, dan4 TEXT, dan5 TEXT, sungchi TEXT, ahak TEXT);
