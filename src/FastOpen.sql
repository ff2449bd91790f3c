create table File(FileId integer primary key autoincrement, FileName text, FilePath text, FileExt text, FileParam text, FileType integer, VisitTime datetime, VisitCount integer, Hot real);
create table Url(UrlId integer primary key autoincrement, Url text, Title text, VisitTime datetime, VisitCount integer, Hot real);
create table Google(GoogleId integer primary key autoincrement, Keyword text, VisitTime datetime, VisitCount integer, Hot real);
create table Dict(DictId integer primary key autoincrement, Word text, VisitTime datetime, VisitCount integer, Hot real);
create table Weather(WeatherId integer primary key autoincrement, City text, VisitTime datetime, VisitCount integer, Hot real);
insert into File(FileName, FilePath, FileExt, FileParam, FileType, VisitTime, VisitCount, Hot) values('Explorer - My Documents', 'explorer.exe', '.exe', '/e,/root,My Documents', 0, '1753-01-01 00:00:00', 0, 0);
