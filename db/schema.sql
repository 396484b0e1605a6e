-- Tablas y procedimientos de la API de la oficina de ventas (MariaDB).
-- Cada procedimiento recibe exactamente los parámetros que su contexto en src/Context envía
-- (AddWithValue) y devuelve las columnas que ese contexto lee (reader["..."]).
-- Las banderas (activo, bloqueado, ...) son INT con 1 = sí: MySql.Data lee TINYINT(1) como True,
-- y los contextos comparan el texto de la columna con "1".
-- Las fechas llegan como texto, por ejemplo '2021/01/01 00:00:00', y se reciben como DATETIME.
-- Se puede cargar otra vez: las tablas se conservan y los procedimientos se reemplazan.

-- Catálogos (db/seed.sql los llena)
CREATE TABLE IF NOT EXISTS actividades_laborales (
    id_actividad_laboral INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS bancos (
    id_bancos INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL,
    razon_social VARCHAR(200) NOT NULL
);

CREATE TABLE IF NOT EXISTS estado_civil (
    id_estado_civil INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS estados (
    id_estados INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS estatus (
    id_estatus INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS grado_estudios (
    id_grado_estudios INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS productos (
    id_productos INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL,
    activo INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS codigos_postales (
    id_codigo_postal INT AUTO_INCREMENT PRIMARY KEY,
    cp VARCHAR(5) NOT NULL,
    colonia VARCHAR(150) NOT NULL,
    municipio VARCHAR(150) NOT NULL,
    id_estados INT NOT NULL,
    KEY (cp),
    FOREIGN KEY (id_estados) REFERENCES estados (id_estados)
);

CREATE TABLE IF NOT EXISTS vistas (
    id_vista INT AUTO_INCREMENT PRIMARY KEY,
    nombre_vista VARCHAR(100) NOT NULL,
    activo INT NOT NULL DEFAULT 1
);

-- Administración
CREATE TABLE IF NOT EXISTS sucursales (
    id_sucursales INT AUTO_INCREMENT PRIMARY KEY,
    nombre_sucursal VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS puestos (
    id_puesto INT AUTO_INCREMENT PRIMARY KEY,
    puesto VARCHAR(100) NOT NULL,
    activo INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS roles (
    id_rol INT AUTO_INCREMENT PRIMARY KEY,
    rol VARCHAR(100) NOT NULL,
    activo INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS rol_vistas (
    id_rol INT NOT NULL,
    id_vista INT NOT NULL,
    PRIMARY KEY (id_rol, id_vista),
    FOREIGN KEY (id_rol) REFERENCES roles (id_rol),
    FOREIGN KEY (id_vista) REFERENCES vistas (id_vista)
);

-- clave guarda lo que da CryptoSecurity.EncryptString (Base64, distingue mayúsculas).
-- intentos cuenta las claves erróneas seguidas; bloqueado = 1 al llegar a tres.
CREATE TABLE IF NOT EXISTS usuarios (
    id_usuario INT AUTO_INCREMENT PRIMARY KEY,
    usuario VARCHAR(50) NOT NULL UNIQUE,
    clave VARCHAR(255) NOT NULL,
    nombre VARCHAR(100),
    apellido_paterno VARCHAR(100),
    apellido_materno VARCHAR(100),
    correo_electronico VARCHAR(150),
    id_puesto INT NOT NULL,
    id_rol INT NOT NULL,
    id_sucursales INT NOT NULL,
    activo INT NOT NULL DEFAULT 1,
    intentos INT NOT NULL DEFAULT 0,
    bloqueado INT NOT NULL DEFAULT 0,
    FOREIGN KEY (id_puesto) REFERENCES puestos (id_puesto),
    FOREIGN KEY (id_rol) REFERENCES roles (id_rol),
    FOREIGN KEY (id_sucursales) REFERENCES sucursales (id_sucursales)
);

-- La sucursal de un referido es la de su capturista.
CREATE TABLE IF NOT EXISTS referidos (
    id_referidos INT AUTO_INCREMENT PRIMARY KEY,
    nombres VARCHAR(100),
    apellido_paterno VARCHAR(100),
    apellido_materno VARCHAR(100),
    celular VARCHAR(20),
    capturista INT NOT NULL,
    fecha_captura DATETIME NOT NULL,
    FOREIGN KEY (capturista) REFERENCES usuarios (id_usuario)
);

DELIMITER $$

-- Catálogos
CREATE OR REPLACE PROCEDURE sp_obtiene_actividades_laborales()
BEGIN
    SELECT id_actividad_laboral, nombre FROM actividades_laborales ORDER BY id_actividad_laboral;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_bancos()
BEGIN
    SELECT id_bancos, nombre, razon_social FROM bancos ORDER BY id_bancos;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_estado_civil()
BEGIN
    SELECT id_estado_civil, nombre FROM estado_civil ORDER BY id_estado_civil;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_estados()
BEGIN
    SELECT id_estados, nombre FROM estados ORDER BY id_estados;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_estatus()
BEGIN
    SELECT id_estatus, nombre FROM estatus ORDER BY id_estatus;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_grado_estudios()
BEGIN
    SELECT id_grado_estudios, nombre FROM grado_estudios ORDER BY id_grado_estudios;
END$$

-- Todos los productos, también los inactivos.
CREATE OR REPLACE PROCEDURE sp_obtiene_productos()
BEGIN
    SELECT id_productos, nombre, activo FROM productos ORDER BY id_productos;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_vistas()
BEGIN
    SELECT id_vista, nombre_vista FROM vistas ORDER BY id_vista;
END$$

-- Cada colonia del código postal, con su estado y municipio.
CREATE OR REPLACE PROCEDURE sp_busca_por_cp(IN p_cp VARCHAR(5))
BEGIN
    SELECT cp.colonia, e.nombre AS estado, cp.municipio
    FROM codigos_postales cp
    JOIN estados e ON e.id_estados = cp.id_estados
    WHERE cp.cp = p_cp
    ORDER BY cp.colonia;
END$$

-- Sucursales
CREATE OR REPLACE PROCEDURE sp_obtiene_sucursales()
BEGIN
    SELECT id_sucursales, nombre_sucursal FROM sucursales ORDER BY id_sucursales;
END$$

CREATE OR REPLACE PROCEDURE sp_inserta_sucursales(IN p_nombre_sucursal VARCHAR(100))
BEGIN
    INSERT INTO sucursales (nombre_sucursal) VALUES (p_nombre_sucursal);
END$$

CREATE OR REPLACE PROCEDURE sp_actualiza_sucursal(IN p_id_sucursales INT, IN p_nombre_sucursal VARCHAR(100))
BEGIN
    UPDATE sucursales SET nombre_sucursal = p_nombre_sucursal WHERE id_sucursales = p_id_sucursales;
END$$

-- Puestos: p_id_puesto = 0 lista todos.
CREATE OR REPLACE PROCEDURE sp_obtiene_puestos(IN p_id_puesto INT)
BEGIN
    SELECT id_puesto, puesto, activo FROM puestos
    WHERE p_id_puesto = 0 OR id_puesto = p_id_puesto
    ORDER BY id_puesto;
END$$

CREATE OR REPLACE PROCEDURE sp_inserta_puestos(IN p_puesto VARCHAR(100))
BEGIN
    INSERT INTO puestos (puesto) VALUES (p_puesto);
END$$

CREATE OR REPLACE PROCEDURE sp_actualiza_puestos(IN p_id_puesto INT, IN p_puesto VARCHAR(100), IN p_activo INT)
BEGIN
    UPDATE puestos SET puesto = p_puesto, activo = p_activo WHERE id_puesto = p_id_puesto;
END$$

-- Roles y vistas: p_id_rol = 0 lista todos.
CREATE OR REPLACE PROCEDURE sp_obtiene_roles(IN p_id_rol INT)
BEGIN
    SELECT id_rol, rol, activo FROM roles
    WHERE p_id_rol = 0 OR id_rol = p_id_rol
    ORDER BY id_rol;
END$$

-- Responde el id_rol del rol nuevo.
CREATE OR REPLACE PROCEDURE sp_inserta_rol(IN p_rol VARCHAR(100))
BEGIN
    INSERT INTO roles (rol) VALUES (p_rol);
    SELECT LAST_INSERT_ID() AS id_rol;
END$$

CREATE OR REPLACE PROCEDURE sp_actualiza_roles(IN p_id_rol INT, IN p_rol VARCHAR(100), IN p_activo INT)
BEGIN
    UPDATE roles SET rol = p_rol, activo = p_activo WHERE id_rol = p_id_rol;
END$$

-- Un par repetido lo rechaza la llave primaria.
CREATE OR REPLACE PROCEDURE sp_inserta_rol_vista(IN p_id_rol INT, IN p_id_vista INT)
BEGIN
    INSERT INTO rol_vistas (id_rol, id_vista) VALUES (p_id_rol, p_id_vista);
END$$

CREATE OR REPLACE PROCEDURE sp_elimina_rol_vista(IN p_id_rol INT, IN p_id_vista INT)
BEGIN
    DELETE FROM rol_vistas WHERE id_rol = p_id_rol AND id_vista = p_id_vista;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_vistas_por_rol(IN p_id_rol INT)
BEGIN
    SELECT id_rol, id_vista FROM rol_vistas WHERE id_rol = p_id_rol ORDER BY id_vista;
END$$

-- Usuarios
-- Códigos de resultado de sp_logeo:
--   0 el usuario no existe
--   1 acceso correcto (borra la cuenta de intentos fallidos)
--   2 clave incorrecta (suma un intento fallido)
--   3 usuario bloqueado: la tercera clave incorrecta seguida lo bloquea, y sigue bloqueado hasta
--     sp_desbloquea_usuario
--   4 usuario inactivo
-- usuario, id_rol, id_usuario e id_sucursales solo llevan datos con resultado 1; si no, '' y 0.
CREATE OR REPLACE PROCEDURE sp_logeo(IN p_usuario VARCHAR(50), IN p_clave VARCHAR(255))
BEGIN
    DECLARE v_id_usuario INT;
    DECLARE v_clave VARCHAR(255);
    DECLARE v_activo INT;
    DECLARE v_intentos INT;
    DECLARE v_bloqueado INT;
    DECLARE v_resultado INT;
    DECLARE v_mensaje VARCHAR(100);

    SELECT id_usuario, clave, activo, intentos, bloqueado
    INTO v_id_usuario, v_clave, v_activo, v_intentos, v_bloqueado
    FROM usuarios WHERE usuario = p_usuario;

    IF v_id_usuario IS NULL THEN
        SET v_resultado = 0, v_mensaje = 'El usuario no existe';
    ELSEIF v_activo <> 1 THEN
        SET v_resultado = 4, v_mensaje = 'El usuario está inactivo';
    ELSEIF v_bloqueado = 1 THEN
        SET v_resultado = 3, v_mensaje = 'El usuario está bloqueado';
    ELSEIF BINARY v_clave <> p_clave THEN
        SET v_intentos = v_intentos + 1;
        UPDATE usuarios SET intentos = v_intentos, bloqueado = IF(v_intentos >= 3, 1, 0)
        WHERE id_usuario = v_id_usuario;
        IF v_intentos >= 3 THEN
            SET v_resultado = 3, v_mensaje = 'El usuario está bloqueado';
        ELSE
            SET v_resultado = 2, v_mensaje = 'Clave incorrecta';
        END IF;
    ELSE
        UPDATE usuarios SET intentos = 0 WHERE id_usuario = v_id_usuario;
        SET v_resultado = 1, v_mensaje = 'Acceso correcto';
    END IF;

    SELECT v_resultado AS resultado, v_mensaje AS mensaje,
           IF(v_resultado = 1, u.usuario, '') AS usuario,
           IF(v_resultado = 1, u.id_rol, 0) AS id_rol,
           IF(v_resultado = 1, u.id_usuario, 0) AS id_usuario,
           IF(v_resultado = 1, u.id_sucursales, 0) AS id_sucursales
    FROM (SELECT 1) AS uno
    LEFT JOIN usuarios u ON u.id_usuario = v_id_usuario;
END$$

-- p_id_usuario = 0 lista todos. La clave no se devuelve.
CREATE OR REPLACE PROCEDURE sp_obtiene_usuarios(IN p_id_usuario INT)
BEGIN
    SELECT id_usuario, usuario, nombre, apellido_paterno, apellido_materno, correo_electronico,
           id_puesto, id_rol, activo, id_sucursales
    FROM usuarios
    WHERE p_id_usuario = 0 OR id_usuario = p_id_usuario
    ORDER BY id_usuario;
END$$

CREATE OR REPLACE PROCEDURE sp_inserta_usuario(
    IN p_usuario VARCHAR(50), IN p_clave VARCHAR(255), IN p_nombre VARCHAR(100),
    IN p_apellido_paterno VARCHAR(100), IN p_apellido_materno VARCHAR(100),
    IN p_correo_electronico VARCHAR(150), IN p_id_puesto INT, IN p_id_rol INT, IN p_id_sucursales INT)
BEGIN
    INSERT INTO usuarios (usuario, clave, nombre, apellido_paterno, apellido_materno,
                          correo_electronico, id_puesto, id_rol, id_sucursales)
    VALUES (p_usuario, p_clave, p_nombre, p_apellido_paterno, p_apellido_materno,
            p_correo_electronico, p_id_puesto, p_id_rol, p_id_sucursales);
END$$

CREATE OR REPLACE PROCEDURE sp_actualiza_usuario(
    IN p_id_usuario INT, IN p_usuario VARCHAR(50), IN p_clave VARCHAR(255), IN p_nombre VARCHAR(100),
    IN p_apellido_paterno VARCHAR(100), IN p_apellido_materno VARCHAR(100),
    IN p_correo_electronico VARCHAR(150), IN p_id_puesto INT, IN p_id_rol INT, IN p_activo INT,
    IN p_id_sucursales INT)
BEGIN
    UPDATE usuarios
    SET usuario = p_usuario, clave = p_clave, nombre = p_nombre,
        apellido_paterno = p_apellido_paterno, apellido_materno = p_apellido_materno,
        correo_electronico = p_correo_electronico, id_puesto = p_id_puesto, id_rol = p_id_rol,
        activo = p_activo, id_sucursales = p_id_sucursales
    WHERE id_usuario = p_id_usuario;
END$$

CREATE OR REPLACE PROCEDURE sp_desbloquea_usuario(IN p_id_usuario INT)
BEGIN
    UPDATE usuarios SET bloqueado = 0, intentos = 0 WHERE id_usuario = p_id_usuario;
END$$

CREATE OR REPLACE PROCEDURE sp_usuario_activo(IN p_id_usuario INT)
BEGIN
    SELECT activo FROM usuarios WHERE id_usuario = p_id_usuario;
END$$

-- Referidos: fecha_captura es la hora de la inserción.
CREATE OR REPLACE PROCEDURE sp_inserta_referidos(
    IN p_nombres VARCHAR(100), IN p_apellido_paterno VARCHAR(100), IN p_apellido_materno VARCHAR(100),
    IN p_celular VARCHAR(20), IN p_capturista INT)
BEGIN
    INSERT INTO referidos (nombres, apellido_paterno, apellido_materno, celular, capturista, fecha_captura)
    VALUES (p_nombres, p_apellido_paterno, p_apellido_materno, p_celular, p_capturista, NOW());
END$$

-- Los referidos capturados en el rango por usuarios de la sucursal.
CREATE OR REPLACE PROCEDURE sp_obtiene_referidos(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT)
BEGIN
    SELECT r.id_referidos, r.nombres, r.apellido_paterno, r.apellido_materno, r.celular, r.fecha_captura
    FROM referidos r
    JOIN usuarios u ON u.id_usuario = r.capturista
    WHERE u.id_sucursales = p_id_sucursales
      AND r.fecha_captura BETWEEN p_fecha_inicio AND p_fecha_fin
    ORDER BY r.fecha_captura, r.id_referidos;
END$$

DELIMITER ;
