-- Us.Core 数据库结构与初始数据（每次载入都删除重建）
SET NAMES utf8mb4 COLLATE utf8mb4_general_ci;

DROP VIEW IF EXISTS view_login, view_kpower_menu, view_tb_sysroomgroup;
DROP TABLE IF EXISTS tb_autoid, tb_syscollection, tb_sysdepartment, tb_sysnews, tb_sysnewsflux, tb_sysrunaddconfig,
  tb_syssmscheck, tb_systembutton, tb_systemdictionary, tb_systemdictionarygroup, tb_systemlog, tb_systemmenu,
  tb_systemmenubutton, tb_systemmenu_add, tb_systemtools, tb_uploadfile, tb_userinfo, tb_userinfobind, tb_userinfo_token,
  tb_userrole, tb_userrolemenu, tb_userrolemenubutton, tb_organization, tb_eventgroupsetting, tb_ssoagent, tb_ssoapp,
  tb_sysroomgroup, tb_sysroom, tb_syscourse, tb_histalarm, tb_sysplantime, tb_empgrade, tb_empagent, tb_emplogin,
  tb_emplogin2, tb_empinfo, tb_agencygradeset, tb_agencygradeset2, tb_gradeset, tb_gradeset2;

ALTER DATABASE CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;

CREATE TABLE tb_autoid (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  autoid varchar(100), autoname varchar(255), autoadd varchar(20), autovalue varchar(50), autoinfo varchar(500)
);
CREATE TABLE tb_syscollection (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  roleid varchar(100), userid varchar(100), ckey varchar(255), ctype varchar(100)
);
CREATE TABLE tb_sysdepartment (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  depid varchar(100), depname varchar(255), parentid varchar(100), depaliasname varchar(255), depename varchar(255),
  deptype varchar(50), depleader varchar(100), depinfo varchar(500), showid varchar(20)
);
CREATE TABLE tb_sysnews (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  nname varchar(255), nname1 varchar(255), ninfo text, ndate varchar(50), isenable varchar(10), createby varchar(100)
);
CREATE TABLE tb_sysnewsflux (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  newsid varchar(100), userid varchar(100), oid varchar(100)
);
CREATE TABLE tb_sysrunaddconfig (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  sacid varchar(100), sacname varchar(255), sacgroup varchar(50), sacvalue text, isenable varchar(10)
);
CREATE TABLE tb_syssmscheck (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  userid varchar(100), usertel varchar(50), smscode varchar(20), smsinfo varchar(500), isenable varchar(10)
);
CREATE TABLE tb_systembutton (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  funcid varchar(100), funcname varchar(255), fimages varchar(255), fcode varchar(100), isenable varchar(10), showid varchar(20)
);
CREATE TABLE tb_systemdictionary (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  codeid varchar(100), codename varchar(255), codeof varchar(100), codetype varchar(50), codestate varchar(10),
  isenable varchar(10), showid varchar(20)
);
CREATE TABLE tb_systemdictionarygroup (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  codeof varchar(100), codeofname varchar(255), parentid varchar(100), showid varchar(20)
);
CREATE TABLE tb_systemlog (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  userid varchar(100), oid varchar(100), logtitle varchar(500), logtype varchar(50), logmodel varchar(50)
);
CREATE TABLE tb_systemmenu (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  menuid varchar(100), menuname varchar(255), parentid varchar(100), mtarget varchar(50), mnurl varchar(500), murl varchar(500),
  mtooltip varchar(255), larryicon varchar(100), menubutton varchar(500), isopen varchar(10), issplit varchar(10),
  mguid varchar(64), isenable varchar(10), showid varchar(20)
);
CREATE TABLE tb_systemmenubutton (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  menuid varchar(100), funcid varchar(100), funcname varchar(255), fimages varchar(255), fcode varchar(100),
  isenable varchar(10), showid varchar(20)
);
CREATE TABLE tb_systemmenu_add (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  menuid varchar(100), maname varchar(255), maurl varchar(500), matype varchar(50)
);
CREATE TABLE tb_systemtools (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  toolsid varchar(100), tname varchar(255), mtarget varchar(50), roleid varchar(255), isenable varchar(10), showid varchar(20)
);
CREATE TABLE tb_uploadfile (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  fkey varchar(64)
);
CREATE TABLE tb_userinfo (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  userid varchar(100), loginid varchar(100), username varchar(255), usernic varchar(255), userpwd varchar(64),
  usertel varchar(50), usertelbind varchar(10), useremail varchar(255), userpic varchar(500), usersex varchar(10),
  roleid varchar(100), oid varchar(100), depid varchar(100), did varchar(100), isenable varchar(10)
);
CREATE TABLE tb_userinfobind (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  userid varchar(100), oid varchar(100), bindssotype varchar(50), ssouserid varchar(255), ssousername varchar(255),
  ssouserpic varchar(500), useraddjson text, isenable varchar(10), createby varchar(100)
);
CREATE TABLE tb_userinfo_token (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  token varchar(255), tokeninfo text, userid varchar(100), loginid varchar(100), logintype varchar(20), expiresdate varchar(20)
);
CREATE TABLE tb_userrole (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  roleid varchar(100), rolename varchar(255), roletype varchar(50), isenable varchar(10), showid varchar(20)
);
CREATE TABLE tb_userrolemenu (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  roleid varchar(100), menuid varchar(100), funcid varchar(1000), showid varchar(20)
);
CREATE TABLE tb_userrolemenubutton (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  roleid varchar(100), menuid varchar(100), funcid varchar(100)
);
CREATE TABLE tb_organization (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  oid varchar(100), oname varchar(255)
);
CREATE TABLE tb_eventgroupsetting (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  egid varchar(100), fuserid varchar(1000), oid varchar(100)
);
CREATE TABLE tb_ssoagent (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  agentid varchar(100), agentname varchar(255)
);
CREATE TABLE tb_ssoapp (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  appid varchar(100), treeid varchar(2000)
);
CREATE TABLE tb_sysroomgroup (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  gid varchar(100), gname varchar(255), sort varchar(20)
);
CREATE TABLE tb_sysroom (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null
);
CREATE TABLE tb_syscourse LIKE tb_sysroom;
CREATE TABLE tb_histalarm LIKE tb_sysroom;
CREATE TABLE tb_sysplantime LIKE tb_sysroom;
CREATE TABLE tb_empgrade (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  isenable varchar(10)
);
CREATE TABLE tb_emplogin LIKE tb_empgrade;
CREATE TABLE tb_emplogin2 LIKE tb_empgrade;
CREATE TABLE tb_empinfo LIKE tb_empgrade;
CREATE TABLE tb_agencygradeset LIKE tb_empgrade;
CREATE TABLE tb_agencygradeset2 LIKE tb_empgrade;
CREATE TABLE tb_gradeset LIKE tb_empgrade;
CREATE TABLE tb_gradeset2 LIKE tb_empgrade;
CREATE TABLE tb_empagent (
  id int auto_increment primary key, isdel char(1) not null default '0',
  createdate datetime default current_timestamp, updatedate datetime null,
  codestate varchar(10)
);

CREATE VIEW view_login AS
  SELECT u.id, u.userid, u.loginid, u.username, u.usernic, u.userpwd, u.usertel, u.usertelbind, u.useremail, u.userpic,
    u.usersex, u.roleid, r.rolename, r.roletype, u.oid, u.depid, u.did, u.isenable, u.isdel, u.createdate, u.updatedate
  FROM tb_userinfo u LEFT JOIN tb_userrole r ON r.roleid = u.roleid AND r.isdel = '0'
  WHERE u.isdel = '0';
CREATE VIEW view_kpower_menu AS
  SELECT menuid, menuname FROM tb_systemmenu WHERE isdel = '0';
CREATE VIEW view_tb_sysroomgroup AS
  SELECT gid, gname, sort FROM tb_sysroomgroup WHERE isdel = '0';

-- 字典
INSERT INTO tb_systemdictionarygroup (codeof, codeofname, parentid, showid) VALUES
  ('yesno', '是否', '0', '1'), ('mtarget', '打开方式', '0', '2'), ('deptype', '部门类型', '0', '3'),
  ('rstate', '角色类型', '0', '4'), ('sacgroup', '配置分组', '0', '5'), ('lmodelv2', '日志模块', '0', '6'),
  ('Enum_UserInfoBind', '绑定类型', '0', '7');
INSERT INTO tb_systemdictionary (codeid, codename, codeof, codetype, codestate, isenable, showid) VALUES
  ('0', '否', 'yesno', '', '1', '1', '1'), ('1', '是', 'yesno', '', '1', '1', '2'),
  ('_self', '当前窗口', 'mtarget', '', '1', '1', '1'), ('_blank', '新窗口', 'mtarget', '', '1', '1', '2'),
  ('1', '公司', 'deptype', '', '1', '1', '1'), ('2', '部门', 'deptype', '', '1', '1', '2'),
  ('0', '系统角色', 'rstate', '', '1', '1', '1'), ('1', '普通角色', 'rstate', '', '1', '1', '2'),
  ('1', '系统配置', 'sacgroup', '', '1', '1', '1'), ('2', '业务配置', 'sacgroup', '', '1', '1', '2'),
  ('16', '登录', 'lmodelv2', '', '1', '1', '1'), ('1', '新增', 'lmodelv2', '', '1', '1', '2'),
  ('2', '修改', 'lmodelv2', '', '1', '1', '3'), ('3', '删除', 'lmodelv2', '', '1', '1', '4'),
  ('1', '人脸', 'Enum_UserInfoBind', '', '1', '1', '1'), ('2', '微信', 'Enum_UserInfoBind', '', '1', '1', '2'),
  ('3', '钉钉', 'Enum_UserInfoBind', '', '1', '1', '3');

-- 角色与管理员（密码 admin888 的 md5）
INSERT INTO tb_userrole (roleid, rolename, roletype, isenable, showid) VALUES
  ('1', '系统管理员', '0', '1', '1'), ('2', '运营用户', '1', '1', '2'),
  ('3', '前台用户', '1', '1', '3'), ('4', '注册学员', '1', '1', '4');
INSERT INTO tb_sysdepartment (depid, depname, parentid, deptype, showid) VALUES ('1', '总部', '0', '1', '1');
INSERT INTO tb_userinfo (userid, loginid, username, userpwd, usertel, usertelbind, roleid, depid, isenable) VALUES
  ('00000001', 'admin', '系统管理员', '7fef6171469e80d32c0559f88b377245', '13800000000', '1', '1', '1', '1');

-- 菜单、按钮与管理员权限
INSERT INTO tb_systembutton (funcid, funcname, fimages, fcode, isenable, showid) VALUES
  ('add', '新增', '&#xe654;', 'add', '1', '1'), ('edit', '修改', '&#xe642;', 'edit', '1', '2'),
  ('delete', '删除', '&#xe640;', 'delete', '1', '3');
INSERT INTO tb_systemmenu (menuid, parentid, menuname, mnurl, murl, mtarget, larryicon, menubutton, isopen, issplit, mguid, isenable, showid) VALUES
  ('1', '0', '系统管理', '', '', '_self', '&#xe716;', '', '1', '0', 'a0000000000000000000000000000001', '1', '1'),
  ('101', '1', '菜单管理', '/admin/systemmenu/index', '/admin/systemmenu/index', '_self', '', 'add,edit,delete', '0', '0', 'a0000000000000000000000000000101', '1', '1'),
  ('102', '1', '用户管理', '/admin/userinfo/index', '/admin/userinfo/index', '_self', '', 'add,edit,delete', '0', '0', 'a0000000000000000000000000000102', '1', '2'),
  ('103', '1', '角色管理', '/admin/userrole/index', '/admin/userrole/index', '_self', '', 'add,edit,delete', '0', '0', 'a0000000000000000000000000000103', '1', '3'),
  ('104', '1', '数据字典', '/admin/systemdictionary/index', '/admin/systemdictionary/index', '_self', '', 'add,edit,delete', '0', '0', 'a0000000000000000000000000000104', '1', '4');
INSERT INTO tb_systemmenubutton (menuid, funcid, showid) VALUES
  ('101', 'add', '1'), ('101', 'edit', '2'), ('101', 'delete', '3'), ('102', 'add', '1'), ('102', 'edit', '2'), ('102', 'delete', '3'),
  ('103', 'add', '1'), ('103', 'edit', '2'), ('103', 'delete', '3'), ('104', 'add', '1'), ('104', 'edit', '2'), ('104', 'delete', '3');
INSERT INTO tb_userrolemenu (roleid, menuid, funcid, showid) VALUES
  ('1', '1', '', '1'), ('1', '101', 'add,edit,delete', '2'), ('1', '102', 'add,edit,delete', '3'),
  ('1', '103', 'add,edit,delete', '4'), ('1', '104', 'add,edit,delete', '5');

-- 自动编号
INSERT INTO tb_autoid (autoid, autoname, autoadd, autovalue, autoinfo) VALUES
  ('MenuID', '菜单编号', '1', '2000', ''), ('UserID', '用户编号', '1', '100', ''), ('RoleID', '角色编号', '1', '100', ''),
  ('TB_SysDepartmentID', '部门编号', '1', '100', ''), ('TB_SystemToolsID', '工具编号', '1', '100', '');

-- 运行配置
INSERT INTO tb_sysrunaddconfig (sacid, sacname, sacgroup, sacvalue, isenable) VALUES
  ('K_Web_Config_Basic', '网站基础配置', '1', '{"adminindex":"/admin/index","adminindex_h5":"/h5/index","oname":"总部"}', '1'),
  ('K_Web_Config_Basic_Setting', '登录安全配置', '1', '{"page_login_lock_count":5,"page_login_msg_count":3}', '1'),
  ('Us_Core_Setup_Set', '系统安装配置', '1', '{"adminindex":"/admin/index","api_token":"","user_loginid":"admin"}', '1'),
  ('Us_Core_Email_Set', '邮件配置', '1', '{}', '1'),
  ('Us_Core_SMS_Set', '短信配置', '1', '{"servertype":0,"data":{"SignName":"UsCore","TemplateCode":"SMS_LOGIN"}}', '1');

